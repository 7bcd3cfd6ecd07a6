// Stand-in for InkPainter's Es.InkPainter.Effective.GrabArea (cuts the area under a brush out of a texture, on the CPU).
using System;
using UnityEngine;

namespace Es.InkPainter.Effective
{
    public static class GrabArea
    {
        public enum GrabTextureWrapMode
        {
            Clamp,
            Repeat
        }

        // Each dst pixel is a point of the brush square; turned by rotateAngle about the brush centre and
        // scaled by clipScale, it lands on the grab target around targetUV. The target's pixel there is
        // written, with the clip texture's alpha when replaceAlpha.
        public static void Clip(Texture clipTexture, float clipScale, Texture grabTargetTexture, Vector2 targetUV, float rotateAngle, GrabTextureWrapMode wrapMode, RenderTexture dst, bool replaceAlpha = true)
        {
            Texture target = grabTargetTexture, clip = clipTexture;
            if (target.w == 0 || target.h == 0 || dst.w == 0 || dst.h == 0)
            {
                return;
            }
            var rad = rotateAngle * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            var result = new Color[dst.w * dst.h];
            for (var y = 0; y < dst.h; y++)
            {
                for (var x = 0; x < dst.w; x++)
                {
                    float u = (x + 0.5f) / dst.w, v = (y + 0.5f) / dst.h;
                    float bu = u - 0.5f, bv = v - 0.5f;
                    var tu = targetUV.x + (bu * cos - bv * sin) * clipScale;
                    var tv = targetUV.y + (bu * sin + bv * cos) * clipScale;
                    if (wrapMode == GrabTextureWrapMode.Repeat)
                    {
                        tu -= (float)Math.Floor(tu);
                        tv -= (float)Math.Floor(tv);
                    }
                    // Index clamps to the edge, which is the Clamp mode.
                    var c = target.pixels[target.Index((int)Math.Floor(tu * target.w), (int)Math.Floor(tv * target.h))];
                    if (replaceAlpha && clip.w > 0 && clip.h > 0)
                    {
                        c.a = clip.pixels[clip.Index((int)(u * clip.w), (int)(v * clip.h))].a;
                    }
                    result[y * dst.w + x] = c;
                }
            }
            dst.pixels = result;
            dst.created = true;
        }
    }
}
