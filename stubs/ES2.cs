// Stand-in for Easy Save 2's handler base and its writer and reader (not served by any registry):
// each value is written to the stream in order and read back in the same order. Numbers, bools,
// strings and enums are written as themselves, structs and plain classes field by field, arrays with
// their length, and engine objects by name; a null is kept as null.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public abstract class ES2Type
{
    public readonly Type type;
    protected ES2Type(Type type) { this.type = type; }

    public abstract void Write(object obj, ES2Writer writer);
    public abstract object Read(ES2Reader reader);
    public abstract void Read(ES2Reader reader, object c);

    /// <summary>A new component on a new GameObject, to be filled by Read.</summary>
    public static T GetOrCreate<T>() where T : Component => new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();

    internal static FieldInfo[] Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public);
}

public class ES2Writer
{
    readonly BinaryWriter writer;
    public ES2Writer(Stream stream) { writer = new BinaryWriter(stream); }

    public void Write<T>(T value) { Put(value, typeof(T)); writer.Flush(); }
    public void Write<T>(T[] values) { Put(values, typeof(T[])); writer.Flush(); }

    void Put(object value, Type t)
    {
        if (t == typeof(int) || t.IsEnum) writer.Write(Convert.ToInt32(value));
        else if (t == typeof(float)) writer.Write((float)value);
        else if (t == typeof(bool)) writer.Write((bool)value);
        else if (t.IsValueType) Fields(value, t);
        else
        {
            bool present = value != null && !(value is UnityEngine.Object o && o == null);
            writer.Write(present);
            if (!present) return;
            if (t == typeof(string)) writer.Write((string)value);
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) writer.Write(((UnityEngine.Object)value).name ?? "");
            else if (t.IsArray)
            {
                Array a = (Array)value;
                writer.Write(a.Length);
                foreach (object e in a) Put(e, t.GetElementType());
            }
            else Fields(value, t);
        }
    }

    void Fields(object value, Type t)
    {
        foreach (FieldInfo f in ES2Type.Fields(t)) Put(f.GetValue(value), f.FieldType);
    }
}

public class ES2Reader
{
    readonly BinaryReader reader;
    public ES2Reader(Stream stream) { reader = new BinaryReader(stream); }

    public T Read<T>() => (T)Take(typeof(T));
    public T[] ReadArray<T>() => (T[])Take(typeof(T[]));

    object Take(Type t)
    {
        if (t.IsEnum) return Enum.ToObject(t, reader.ReadInt32());
        if (t == typeof(int)) return reader.ReadInt32();
        if (t == typeof(float)) return reader.ReadSingle();
        if (t == typeof(bool)) return reader.ReadBoolean();
        if (t.IsValueType) return Fields(Activator.CreateInstance(t), t);
        if (!reader.ReadBoolean()) return null;
        if (t == typeof(string)) return reader.ReadString();
        if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return Named(t, reader.ReadString());
        if (t.IsArray)
        {
            Array a = Array.CreateInstance(t.GetElementType(), reader.ReadInt32());
            for (int i = 0; i < a.Length; i++) a.SetValue(Take(t.GetElementType()), i);
            return a;
        }
        return Fields(Activator.CreateInstance(t), t);
    }

    object Fields(object value, Type t)
    {
        foreach (FieldInfo f in ES2Type.Fields(t)) f.SetValue(value, Take(f.FieldType));
        return value;
    }

    /// <summary>An engine object by name: a live one of that type, else a new asset (Material) of that name.</summary>
    static object Named(Type t, string name)
    {
        UnityEngine.Object found = Engine.FindLive(t, name);
        if (found == null && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
        {
            found = (UnityEngine.Object)Activator.CreateInstance(t);
            found.name = name;
        }
        return found;
    }
}
