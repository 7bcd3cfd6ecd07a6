// Stand-in for InkPainter's Es.InkPainter.Brush (the paint brush settings).
using System;
using UnityEngine;

namespace Es.InkPainter
{
    [Serializable]
    public class Brush : ICloneable
    {
        public enum ColorBlendType
        {
            UseColor,
            UseBrush,
            Neutral,
            AlphaOnly
        }

        /// <summary>
        /// NormalBlendType and HeightBlendType hold only UseBrush here, while InkPainter's Brush
        /// also offers more blend modes such as Add and Sub.
        /// </summary>
        public enum NormalBlendType
        {
            UseBrush
        }

        public enum HeightBlendType
        {
            UseBrush
        }

        [SerializeField] private Texture brushTexture;
        [SerializeField] private float scale = 0.1f;
        [SerializeField] private float rotateAngle;
        [SerializeField] private Color color = Color.white;
        [SerializeField] private ColorBlendType colorBlendType;
        [SerializeField] private NormalBlendType normalBlendType;
        [SerializeField] private HeightBlendType heightBlendType;
        [SerializeField] private float normalBlend = 0.1f;
        [SerializeField] private float heightBlend = 0.1f;

        public Texture BrushTexture
        {
            get => brushTexture;
            set => brushTexture = value;
        }

        public float Scale
        {
            get => scale;
            set => scale = Math.Clamp(value, 0f, 1f);
        }

        public float RotateAngle
        {
            get => rotateAngle;
            set => rotateAngle = Math.Clamp(value, 0f, 360f);
        }

        public Color Color
        {
            get => color;
            set => color = value;
        }

        public ColorBlendType ColorBlending
        {
            get => colorBlendType;
            set => colorBlendType = value;
        }

        public NormalBlendType NormalBlending
        {
            get => normalBlendType;
            set => normalBlendType = value;
        }

        public HeightBlendType HeightBlending
        {
            get => heightBlendType;
            set => heightBlendType = value;
        }

        public float NormalBlend
        {
            get => normalBlend;
            set => normalBlend = Math.Clamp(value, 0f, 1f);
        }

        public float HeightBlend
        {
            get => heightBlend;
            set => heightBlend = Math.Clamp(value, 0f, 1f);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
