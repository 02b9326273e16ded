/*
 * Serialization adapters, each a subclass of ES2Type bound to one Unity component type, that save
 * and restore chosen properties of that component. Write pushes property values to an ES2Writer in
 * a fixed order. The one-argument Read gets an instance through ES2Type.GetOrCreate and passes it
 * to the two-argument Read, which pulls values from the ES2Reader in that same order and assigns
 * them. The stream carries no field names, so each Read must consume exactly the types and
 * sequence its Write produced. Adding, removing or reordering a property means changing both
 * methods together.
 */
using System;
using UnityEngine;

/// <summary>
/// Covers only hideFlags; no other CanvasRenderer state is stored or restored.
/// </summary>
public class ES2UserType_UnityEngineCanvasRenderer : ES2Type
{
	/// <summary>
	/// Passing typeof(CanvasRenderer) to the base constructor ties this adapter to that component
	/// type.
	/// </summary>
	public ES2UserType_UnityEngineCanvasRenderer() : base(typeof(UnityEngine.CanvasRenderer)){}

	public override void Write(System.Object obj, ES2Writer writer)
	{
		UnityEngine.CanvasRenderer data = (UnityEngine.CanvasRenderer)obj;
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}

	public override System.Object Read (ES2Reader reader)
	{
		// The one-argument overload delegates to the two-argument one, so the field list for
		// reading lives in one place.
		UnityEngine.CanvasRenderer data = ES2Type.GetOrCreate<UnityEngine.CanvasRenderer>();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		UnityEngine.CanvasRenderer data = (UnityEngine.CanvasRenderer)c;
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores a LineRenderer's widths, colours, gradient, geometry options, rendering, lightmap, probe
/// and sorting settings, followed by its vertex positions.
/// </summary>
public class ES2UserType_UnityEngineLineRenderer : ES2Type
{
	public ES2UserType_UnityEngineLineRenderer() : base(typeof(UnityEngine.LineRenderer)){}

	public override void Write(System.Object obj, ES2Writer writer)
	{
		UnityEngine.LineRenderer data = (UnityEngine.LineRenderer)obj;
		// The order of these calls is the stored format and must match the two-argument Read line
		// for line.
		writer.Write<float>(data.startWidth);
		writer.Write<float>(data.endWidth);
		writer.Write<float>(data.widthMultiplier);
		writer.Write<UnityEngine.Color>(data.startColor);
		writer.Write<UnityEngine.Color>(data.endColor);
		writer.Write<UnityEngine.Gradient>(data.colorGradient);
		// positionCount is written early, and Read assigns it before the final SetPositions call,
		// so the vertex count is in place when the positions are applied.
		writer.Write<int>(data.positionCount);
		writer.Write<System.Boolean>(data.useWorldSpace);
		writer.Write<System.Boolean>(data.loop);
		writer.Write<int>(data.numCornerVertices);
		writer.Write<int>(data.numCapVertices);
		writer.Write<UnityEngine.LineTextureMode>(data.textureMode);
		writer.Write<UnityEngine.LineAlignment>(data.alignment);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.Rendering.ShadowCastingMode>(data.shadowCastingMode);
		writer.Write<System.Boolean>(data.receiveShadows);
		writer.Write<UnityEngine.Material>(data.material);
		writer.Write<UnityEngine.Material>(data.sharedMaterial);
		// The materials and sharedMaterials arrays go through the generic Write, and Read takes
		// them back with ReadArray, so these two pairs must keep that form on both sides.
		writer.Write<UnityEngine.Material>(data.materials);
		writer.Write<UnityEngine.Material>(data.sharedMaterials);
		writer.Write<Int32>(data.lightmapIndex);
		writer.Write<Int32>(data.realtimeLightmapIndex);
		writer.Write<UnityEngine.Vector4>(data.lightmapScaleOffset);
		writer.Write<UnityEngine.MotionVectorGenerationMode>(data.motionVectorGenerationMode);
		writer.Write<UnityEngine.Vector4>(data.realtimeLightmapScaleOffset);
		writer.Write<UnityEngine.Rendering.LightProbeUsage>(data.lightProbeUsage);
		writer.Write<UnityEngine.GameObject>(data.lightProbeProxyVolumeOverride);
		writer.Write<UnityEngine.Transform>(data.probeAnchor);
		writer.Write<UnityEngine.Rendering.ReflectionProbeUsage>(data.reflectionProbeUsage);
		writer.Write<System.String>(data.sortingLayerName);
		writer.Write<Int32>(data.sortingLayerID);
		writer.Write<Int32>(data.sortingOrder);
		// These four properties were already written above; Read takes a second value for each at
		// the matching position.
		writer.Write<UnityEngine.Vector4>(data.lightmapScaleOffset);
		writer.Write<UnityEngine.Transform>(data.probeAnchor);
		writer.Write<UnityEngine.Rendering.ShadowCastingMode>(data.shadowCastingMode);
		writer.Write<UnityEngine.Rendering.LightProbeUsage>(data.lightProbeUsage);
		// The buffer is sized from positionCount so that GetPositions fills every vertex; with a
		// count of 0 an empty array is written.
		UnityEngine.Vector3[] tempPositions = new UnityEngine.Vector3[data.positionCount];
		data.GetPositions(tempPositions);
		writer.Write<UnityEngine.Vector3>(tempPositions);
	}

	public override System.Object Read (ES2Reader reader)
	{
		UnityEngine.LineRenderer data = ES2Type.GetOrCreate<UnityEngine.LineRenderer>();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		// Each assignment mirrors one Write call; a mismatch would shift every later value onto
		// the wrong property.
		UnityEngine.LineRenderer data = (UnityEngine.LineRenderer)c;
		data.startWidth = reader.Read<float>();
		data.endWidth = reader.Read<float>();
		data.widthMultiplier = reader.Read<float>();
		data.startColor = reader.Read<UnityEngine.Color>();
		data.endColor = reader.Read<UnityEngine.Color>();
		data.colorGradient = reader.Read<UnityEngine.Gradient>();
		data.positionCount = reader.Read<int>();
		data.useWorldSpace = reader.Read<System.Boolean>();
		data.loop = reader.Read<System.Boolean>();
		data.numCornerVertices = reader.Read<int>();
		data.numCapVertices = reader.Read<int>();
		data.textureMode = reader.Read<UnityEngine.LineTextureMode>();
		data.alignment = reader.Read<UnityEngine.LineAlignment>();
		data.enabled = reader.Read<System.Boolean>();
		data.shadowCastingMode = reader.Read<UnityEngine.Rendering.ShadowCastingMode>();
		data.receiveShadows = reader.Read<System.Boolean>();
		data.material = reader.Read<UnityEngine.Material>();
		data.sharedMaterial = reader.Read<UnityEngine.Material>();
		data.materials = reader.ReadArray<UnityEngine.Material>();
		data.sharedMaterials = reader.ReadArray<UnityEngine.Material>();
		data.lightmapIndex = reader.Read<Int32>();
		data.realtimeLightmapIndex = reader.Read<Int32>();
		data.lightmapScaleOffset = reader.Read<UnityEngine.Vector4>();
		data.motionVectorGenerationMode = reader.Read<UnityEngine.MotionVectorGenerationMode>();
		data.realtimeLightmapScaleOffset = reader.Read<UnityEngine.Vector4>();
		data.lightProbeUsage = reader.Read<UnityEngine.Rendering.LightProbeUsage>();
		data.lightProbeProxyVolumeOverride = reader.Read<UnityEngine.GameObject>();
		data.probeAnchor = reader.Read<UnityEngine.Transform>();
		data.reflectionProbeUsage = reader.Read<UnityEngine.Rendering.ReflectionProbeUsage>();
		data.sortingLayerName = reader.Read<System.String>();
		data.sortingLayerID = reader.Read<Int32>();
		data.sortingOrder = reader.Read<Int32>();
		// These four properties were already assigned above; the values read here overwrite the
		// earlier ones.
		data.lightmapScaleOffset = reader.Read<UnityEngine.Vector4>();
		data.probeAnchor = reader.Read<UnityEngine.Transform>();
		data.shadowCastingMode = reader.Read<UnityEngine.Rendering.ShadowCastingMode>();
		data.lightProbeUsage = reader.Read<UnityEngine.Rendering.LightProbeUsage>();
		// Positions are read last, matching the final Write call.
		data.SetPositions(reader.ReadArray<UnityEngine.Vector3>());
	}
}

/// <summary>
/// Stores hideFlags only; anchors, size and position are not part of this stream.
/// </summary>
public class ES2UserType_UnityEngineRectTransform : ES2Type
{
	public ES2UserType_UnityEngineRectTransform() : base(typeof(UnityEngine.RectTransform)){}

	public override void Write(System.Object obj, ES2Writer writer)
	{
		UnityEngine.RectTransform data = (UnityEngine.RectTransform)obj;
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}

	public override System.Object Read (ES2Reader reader)
	{
		UnityEngine.RectTransform data = ES2Type.GetOrCreate<UnityEngine.RectTransform>();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		UnityEngine.RectTransform data = (UnityEngine.RectTransform)c;
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores alignment, the two overflow modes, font style and hideFlags; the text string and the font
/// are not saved.
/// </summary>
public class ES2UserType_UnityEngineUIText : ES2Type
{
	public ES2UserType_UnityEngineUIText() : base(typeof(UnityEngine.UI.Text)){}

	public override void Write(System.Object obj, ES2Writer writer)
	{
		UnityEngine.UI.Text data = (UnityEngine.UI.Text)obj;
		writer.Write<UnityEngine.TextAnchor>(data.alignment);
		writer.Write<UnityEngine.HorizontalWrapMode>(data.horizontalOverflow);
		writer.Write<UnityEngine.VerticalWrapMode>(data.verticalOverflow);
		writer.Write<UnityEngine.FontStyle>(data.fontStyle);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}

	public override System.Object Read (ES2Reader reader)
	{
		UnityEngine.UI.Text data = ES2Type.GetOrCreate<UnityEngine.UI.Text>();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		UnityEngine.UI.Text data = (UnityEngine.UI.Text)c;
		// Reads the five values in the order Write emitted them.
		data.alignment = reader.Read<UnityEngine.TextAnchor>();
		data.horizontalOverflow = reader.Read<UnityEngine.HorizontalWrapMode>();
		data.verticalOverflow = reader.Read<UnityEngine.VerticalWrapMode>();
		data.fontStyle = reader.Read<UnityEngine.FontStyle>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Empty ScriptableObject subclass whose only member is a public parameterless constructor; it
/// holds no fields or behaviour.
/// </summary>
public class KeychainPluginPath : UnityEngine.ScriptableObject
{
	public KeychainPluginPath(){}
}
