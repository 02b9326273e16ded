/*
 * Round-trips a LineRenderer and a UI Text through their ES2 user-type handlers. Both are written
 * into one MemoryStream, which is then rewound, and both are read back in the same order before
 * the copies are compared field by field. The reads must follow the write order because both
 * handlers share the stream.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ES2Tests
{
    [Fact]
    public void LineRendererAndTextRoundTripThroughTheirHandlers()
    {
        Engine.Reset();
        LineRenderer line = new GameObject("Line").AddComponent<LineRenderer>();
        line.startWidth = 0.25f;
        line.endColor = new Color(0.1f, 0.2f, 0.3f, 0.4f);
        // Only one colour key is set, so after the read key 0 is checked for red at time 0.5.
        line.colorGradient.colorKeys = new[] { new GradientColorKey { color = Color.red, time = 0.5f } };
        line.positionCount = 3;
        line.SetPositions(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 9) });
        line.loop = true;
        line.textureMode = LineTextureMode.Tile;
        line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
        line.material = new Material { name = "Glow" };
        // The second slot is left null so the round trip also covers a null entry in the material
        // array.
        line.materials = new[] { line.material, null };
        line.probeAnchor = new GameObject("Anchor").transform;
        line.lightmapScaleOffset = new Vector4(1, 2, 3, 4);
        line.sortingLayerName = "Front";
        line.sortingOrder = 7;
        Text text = new GameObject("Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        text.alignment = TextAnchor.LowerRight;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        text.fontStyle = FontStyle.Italic;
        text.hideFlags = HideFlags.DontSave;

        MemoryStream stream = new MemoryStream();
        ES2Writer writer = new ES2Writer(stream);
        new ES2UserType_UnityEngineLineRenderer().Write(line, writer);
        new ES2UserType_UnityEngineUIText().Write(text, writer);
        // Without rewinding, the reader would start at the end of the stream instead of at the
        // first written byte.
        stream.Position = 0;
        ES2Reader reader = new ES2Reader(stream);
        LineRenderer l = (LineRenderer)new ES2UserType_UnityEngineLineRenderer().Read(reader);
        Text t = (Text)new ES2UserType_UnityEngineUIText().Read(reader);

        // Read builds a new component rather than returning the one that was written.
        Assert.NotSame(line, l);
        Assert.Equal(0.25f, l.startWidth);
        Assert.Equal(line.endColor, l.endColor);
        Assert.Equal(Color.red, l.colorGradient.colorKeys[0].color);
        Assert.Equal(0.5f, l.colorGradient.colorKeys[0].time);
        Assert.Equal(line.positions, l.positions);
        Assert.True(l.loop);
        Assert.Equal(LineTextureMode.Tile, l.textureMode);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.TwoSided, l.shadowCastingMode);
        Assert.Equal("Glow", l.material.name);
        Assert.Equal("Glow", l.materials[0].name);
        Assert.Null(l.materials[1]);
        Assert.Null(l.sharedMaterial);
        // The probe anchor must come back as the very same Transform, not a copy.
        Assert.Same(line.probeAnchor, l.probeAnchor);
        Assert.Equal(line.lightmapScaleOffset, l.lightmapScaleOffset);
        Assert.Equal("Front", l.sortingLayerName);
        Assert.Equal(7, l.sortingOrder);
        Assert.Equal(TextAnchor.LowerRight, t.alignment);
        Assert.Equal(VerticalWrapMode.Overflow, t.verticalOverflow);
        Assert.Equal(FontStyle.Italic, t.fontStyle);
        Assert.Equal(HideFlags.DontSave, t.hideFlags);
        // Position equal to Length shows the two reads consumed every written byte, so each
        // handler's Read takes exactly what its Write stored.
        Assert.Equal(stream.Length, stream.Position);
    }
}
