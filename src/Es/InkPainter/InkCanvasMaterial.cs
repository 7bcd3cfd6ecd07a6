/*
 * Keeps an editable GPU copy of a decal or texture, stamps brush or eraser strokes onto it at UV
 * points, undoes the last stroke, and saves the result as PNG. SetTexture or SetDecal must come
 * first. They call Init, which builds the PaintSet, shader property IDs and shared paint material,
 * and then copy the source into a RenderTexture that is handed to DecalController. Each stroke
 * snapshots that RenderTexture for Revert, renders through the paint material into a temporary,
 * and copies the result back. Save encodes the result, writes it into the active decal, and
 * refreshes the car and decal panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Es.InkPainter.Effective;

namespace Es.InkPainter
{
    [DisallowMultipleComponent]
    public class InkCanvasMaterial : MonoBehaviour
    {
        /// <summary>
        /// 描画用マテリアル
        /// </summary>
        private static Material paintMainMaterial = null;
        /// <summary>
        /// 消しゴムかどうか
        /// </summary>
        bool eraseFlag = false;
        /// <summary>
        /// デバッグ用：消去材（メインビュー）
        /// </summary>
        RenderTexture debugEraserMainView = null;
        /// <summary>
        /// デバッグ用：消去材を表示するかどうか
        /// </summary>
        bool eraserDebug = false;

        /// <summary>
        /// Static, so every InkCanvasMaterial shares one PaintSet, and each instance's first Init
        /// replaces it with a new one.
        /// </summary>
        [SerializeField]
        private static PaintSet paintSet;

        /// <summary>
        /// DrawPoint用のプロパティのID
        /// </summary>
        int paintUVPropertyID;
        /// <summary>
        /// ブラシのテクスチャのプロパティのID
        /// </summary>
        int brushTexturePropertyID;
        /// <summary>
        /// ブラシのスケールのプロパティのID
        /// </summary>
        int brushScalePropertyID;
        /// <summary>
        /// ブラシの角度のプロパティのID
        /// </summary>
        int brushRotatePropertyID;
        /// <summary>
        /// 適応する色のプロパティのID
        /// </summary>
        int brushColorPropertyID;
        
        /// <summary>
        /// These names must match keywords in the paint shader; SetPaintMainData enables exactly
        /// one of them per stroke.
        /// </summary>
        const string COLOR_BLEND_USE_CONTROL = "INK_PAINTER_COLOR_BLEND_USE_CONTROL";
        const string COLOR_BLEND_USE_BRUSH = "INK_PAINTER_COLOR_BLEND_USE_BRUSH";
        const string COLOR_BLEND_NEUTRAL = "INK_PAINTER_COLOR_BLEND_NEUTRAL";
        const string COLOR_BLEND_ALPHA_ONLY = "INK_PAINTER_COLOR_BLEND_ALPHA_ONLY";
        
        /// <summary>
        /// Pairs the source texture with the RenderTexture that strokes are drawn into; the fields
        /// are NonSerialized, so they are filled at runtime only.
        /// </summary>
        [Serializable]
        public class PaintSet
        {
            /// <summary>
            /// 適応するマテリアルのカラーテクスチャ
            /// </summary>
            [NonSerialized,HideInInspector]
            public Texture mainTexture;

            /// <summary>
            /// 適応するマテリアルに貼られるペイントの先のメインテクスチャ
            /// </summary>
            [NonSerialized,HideInInspector]
            public RenderTexture paintMainTexture;

            /// <summary>
            /// MainTextureのプロパティのID
            /// </summary>
            [NonSerialized,HideInInspector]
            public int mainTexturePropertyID;

            /// <summary>
            /// 適応するマテリアルに塗るペイントの対象のシェーダーのカラーテクスチャと合致するプロパティの名前
            /// _EmissionMap など
            /// </summary>
            [NonSerialized,HideInInspector]
            public string mainTextureName = "_MainTex";
            

            public PaintSet() { }
            public PaintSet(string mainTextureName)
            {
                this.mainTextureName = mainTextureName;
            }
            public PaintSet(string mainTextureName, Material material) : this(mainTextureName) { }
        }

        /// <summary>
        /// Runs once per instance and is called by SetTexture and SetDecal before they touch
        /// paintSet.
        /// </summary>
        private void Init()
        {
            if (init)
            {
                return;
            }
            // This must precede InitPropertyID, which reads mainTextureName ("_MainTex" unless
            // changed).
            paintSet = new PaintSet();
            InitPropertyID();
            SetMaterial();
            init = true;
        }

        /// <summary>
        /// The undo button starts disabled and becomes clickable once PaintUVDirect has taken a
        /// snapshot.
        /// </summary>
        private void Awake()
        {
            if (_revertButton == null)
            {
                return;
            }
            _revertButton.onClick.AddListener(Revert);
            _revertButton.interactable = false;
        }

        private void OnDestroy()
        {
            Debug.Log("InkCanvasMaterial has been destroyed.");
            if (paintSet == null)
            {
                return;
            }
            ReleaseRenderTexture();

            // The source texture is destroyed here, so a texture passed to SetTexture or loaded by
            // SetDecal is owned by this component from then on.
            if (paintSet.mainTexture != null)
            {
                Destroy(paintSet.mainTexture);
            }

            
        }

        /// <summary>
        /// プロパティのIDの初期化
        /// </summary>
        void InitPropertyID()
        {
            paintSet.mainTexturePropertyID = Shader.PropertyToID(paintSet.mainTextureName);
            paintUVPropertyID = Shader.PropertyToID("_PaintUV");
            brushTexturePropertyID = Shader.PropertyToID("_Brush");
            brushScalePropertyID = Shader.PropertyToID("_BrushScale");
            brushRotatePropertyID = Shader.PropertyToID("_BrushRotate");
            brushColorPropertyID = Shader.PropertyToID("_ControlColor");
        }

        /// <summary>
        /// ペイント用マテリアルを生成する
        /// </summary>
        void SetMaterial()
        {
            // The material is static, so it is created once from the Resources asset, and later
            // instances reuse it.
            if (paintMainMaterial == null)
            {
                paintMainMaterial = new Material(Resources.Load<Material>("Es.InkPainter.PaintMain"));
            }
        }

        /// <summary>
        /// 現在表示されているメインテクスチャを変更する
        /// </summary>
        /// <param name="texture2D"></param>
        public void SetTexture(Texture2D texture2D)
        {
            Init();
            // The old paint texture and undo snapshot are freed before the source is swapped,
            // which discards any strokes.
            ReleaseRenderTexture();
            //破棄
            if (paintSet.mainTexture != null)
            {
                // The previous source is destroyed, so a caller must not keep using a texture it
                // passed in earlier.
                Destroy(paintSet.mainTexture);
            }
            paintSet.mainTexture = texture2D;
            SetRenderTexture();
        }

        public void SetDecal(Decal decal)
        {
            Init();
            // This is remembered so that Save knows which decal to write back to.
            _activeDecal = decal;
            ReleaseRenderTexture();
            var texture2D = DecalLoader.LoadDecal(decal);
            if (paintSet.mainTexture != null)
            {   
                Destroy(paintSet.mainTexture);
            }
            revert = false;
            paintSet.mainTexture = texture2D;
            SetRenderTexture();
        }

        /// <summary>
        /// RenderTexture作成して参照を返す
        /// </summary>
        /// <param name="baseTex"></param>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        static RenderTexture SetupRenderTexture(Texture baseTex, int propertyID)
        {
            // Same size as the source so UVs map one to one, ARGB32 in linear space, with no depth
            // buffer.
            var renderTexture = new RenderTexture(baseTex.width, baseTex.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            renderTexture.filterMode = baseTex.filterMode;
            Graphics.Blit(baseTex, renderTexture);
            // DecalController receives the live paint texture, so strokes drawn into it reach
            // whatever displays it.
            TuningSingelton<DecalController>.instance.SetTexture(renderTexture);
            return renderTexture;
        }

        /// <summary>
        /// Texturへのペイント用にRenderTextureをセットアップする
        /// </summary>
        static void SetRenderTexture()
        {
            // Without a source only a warning is logged; PaintUVDirect then finds no created paint
            // texture and draws nothing.
            if (paintSet.mainTexture != null)
            {
                paintSet.paintMainTexture = SetupRenderTexture(paintSet.mainTexture, paintSet.mainTexturePropertyID);
            }
            else
            {
                Debug.LogWarning("To take advantage of the main texture paint must set main texture to materials.");
            }
        }

        /// <summary>
        /// RenderTextureを解放
        /// </summary>
        void ReleaseRenderTexture()
        {
            // A texture that is currently RenderTexture.active is not released.
            if (RenderTexture.active != paintSet.paintMainTexture)
            {
                // IsCreated skips a texture whose GPU memory is already gone.
                if (paintSet.paintMainTexture != null && paintSet.paintMainTexture.IsCreated())
                {
                    paintSet.paintMainTexture.Release();
                    Destroy(paintSet.paintMainTexture);
                }
            }
            // Without its snapshot, undo is off.
            if (revertTexture != null)
            {
                RenderTexture.ReleaseTemporary(revertTexture);
                revertTexture = null;
                revert = false;
            }
        }

        /// <summary>
        /// paintMainMaterialにペンの設定をセットする
        /// </summary>
        /// <param name="brush"></param>
        void SetPaintMainData(Brush brush, Vector2 uv)
        {
            // The material is shared by all instances, so every uniform is set again right before
            // each stroke's Blit.
            paintMainMaterial.SetVector(paintUVPropertyID, uv);
            paintMainMaterial.SetTexture(brushTexturePropertyID, brush.BrushTexture);
            paintMainMaterial.SetFloat(brushScalePropertyID, brush.Scale);
            paintMainMaterial.SetFloat(brushRotatePropertyID, brush.RotateAngle);
            paintMainMaterial.SetVector(brushColorPropertyID, brush.Color);
            
            // Keywords persist on the material between calls; without clearing them, the previous
            // stroke's blend and erase keywords would stay on beside the new ones.
            foreach (var shaderKeyword in paintMainMaterial.shaderKeywords)
            {    
                paintMainMaterial.DisableKeyword(shaderKeyword);
            }

            switch (brush.ColorBlending)
            {
                case Brush.ColorBlendType.UseColor:
                    paintMainMaterial.EnableKeyword(COLOR_BLEND_USE_CONTROL);
                    break;
                case Brush.ColorBlendType.UseBrush:
                    paintMainMaterial.EnableKeyword(COLOR_BLEND_USE_BRUSH);
                    break;
                case Brush.ColorBlendType.Neutral:
                    paintMainMaterial.EnableKeyword(COLOR_BLEND_NEUTRAL);
                    break;
                case Brush.ColorBlendType.AlphaOnly:
                    paintMainMaterial.EnableKeyword(COLOR_BLEND_ALPHA_ONLY);
                    break;
                // Any other blend type falls back to the same keyword as UseColor.
                default:
                    paintMainMaterial.EnableKeyword(COLOR_BLEND_USE_CONTROL);
                    break;
            }
            paintMainMaterial.EnableKeyword(eraseFlag ? "ERASE_ENABLE" : "ERASE_DISABLE");
        }
        

        /// <summary>
        /// 消しゴムを取得
        /// </summary>
        /// <param name="brush"></param>
        /// <param name="useMainPaint"></param>
        /// <returns></returns>
        Brush GetEraser(Brush brush, PaintSet paintSet, Vector2 uv, bool useMainPaint)
        {
            // The brush is cloned, so the caller's brush is left unchanged.
            Brush eraseBrush = brush.Clone() as Brush;

            eraseBrush.Color = new Color(0, 0, 0, 0);

            eraseBrush.ColorBlending = Brush.ColorBlendType.UseBrush;
            eraseBrush.NormalBlending = Brush.NormalBlendType.UseBrush;
            eraseBrush.HeightBlending = Brush.HeightBlendType.UseBrush;

            eraseBrush.NormalBlend = 1f;
            eraseBrush.HeightBlend = 1f;

            // The area under the brush is cut from the untouched source mainTexture, not from the
            // paint texture, so erasing stamps the original pixels back in the brush's shape.
            if (useMainPaint)
            {
                // This temporary is freed by ReleaseEraser after the stroke.
                var grabTexture = RenderTexture.GetTemporary(brush.BrushTexture.width, brush.BrushTexture.height);
                GrabArea.Clip(brush.BrushTexture, brush.Scale, paintSet.mainTexture, uv, brush.RotateAngle, GrabArea.GrabTextureWrapMode.Clamp, grabTexture, true);
                eraseBrush.BrushTexture = grabTexture;
            }

            // Debug only: keeps a copy of the last grabbed eraser area for viewing.
            if (eraserDebug)
            {
                if (debugEraserMainView == null & useMainPaint)
                {
                    debugEraserMainView = new RenderTexture(eraseBrush.BrushTexture.width, eraseBrush.BrushTexture.height, 0);
                }
                if (useMainPaint)
                {
                    Graphics.Blit(eraseBrush.BrushTexture, debugEraserMainView);
                }
            }
            return eraseBrush;
        }

        /// <summary>
        /// Only the temporary from GetEraser is released; when useMainPaint is false, the brush
        /// texture still belongs to the caller's brush.
        /// </summary>
        void ReleaseEraser(Brush brush, bool useMainPaint)
        {
            if (useMainPaint && brush.BrushTexture is RenderTexture)
            {
                RenderTexture.ReleaseTemporary(brush.BrushTexture as RenderTexture);
            }
        }

        /// <summary>
        /// 指定したポジションにペイントする
        /// </summary>
        /// <param name="brush"></param>
        /// <returns></returns>
        public bool PaintUVDirect(Brush brush, Vector2 uv, Func<PaintSet, bool> materialSelector = null)
        {
            if (brush == null)
            {
                Debug.LogError("Do not set the brush.");
                eraseFlag = false;
                return false;
            }
            // Painting needs both a brush texture and a live paint texture; otherwise the call
            // still returns true but draws nothing.
            bool useMainPaint = brush.BrushTexture != null && paintSet.paintMainTexture != null && paintSet.paintMainTexture.IsCreated();

            //ブラシが消しゴムかどうか
            if (eraseFlag)
            {
                brush = GetEraser(brush, paintSet, uv, useMainPaint);
            }

            //メインテクスチャに塗る
            if (useMainPaint)
            {
                // Only one level of undo exists: the earlier snapshot is freed before a new one is
                // taken.
                if (revertTexture != null)
                {
                    RenderTexture.ReleaseTemporary(revertTexture);
                }
                revertTexture = RenderTexture.GetTemporary(paintSet.paintMainTexture.width, paintSet.paintMainTexture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
                Graphics.Blit(paintSet.paintMainTexture, revertTexture);
                revert = true;
                if (_revertButton != null)
                {
                    _revertButton.interactable = revert;
                }

                var temporary = RenderTexture.GetTemporary(paintSet.paintMainTexture.width, paintSet.paintMainTexture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
                SetPaintMainData(brush, uv);
                // The shader reads the current paint texture while drawing, so the result goes to
                // a temporary first and is then copied back.
                Graphics.Blit(paintSet.paintMainTexture, temporary, paintMainMaterial);
                Graphics.Blit(temporary, paintSet.paintMainTexture);
                RenderTexture.ReleaseTemporary(temporary);
            }

            // Here brush is the eraser clone, not the caller's brush.
            if (eraseFlag)
            {
                ReleaseEraser(brush, useMainPaint);
            }

            // The erase flag lasts for one call. For example, EraseUVDirect sets it, this call
            // draws with the eraser and clears it, and the next PaintUVDirect paints normally.
            eraseFlag = false;
            return true;
        }

        private bool init = false;
        private RenderTexture revertTexture = null;
        bool revert = false;

        private Decal _activeDecal;

        [SerializeField] private Button _revertButton;
        /// <summary>
        /// Restores the paint texture to its state before the last stroke; a second call does
        /// nothing until another stroke is drawn.
        /// </summary>
        public void Revert() {
            if (revert is false)
            {
                return;
            }           
            // The snapshot is kept after restoring; it is freed only by the next stroke or by
            // ReleaseRenderTexture.
            Graphics.Blit(revertTexture, paintSet.paintMainTexture);
            revert = false;

            if (_revertButton != null) {
                _revertButton.interactable = revert;
            }
        }

        /// <summary>
        /// 指定したポジションにペイントする
        /// </summary>
        /// <param name="brush"></param>
        /// <param name="hitInfo"></param>
        /// <returns></returns>
        public bool Paint(Brush brush, RaycastHit hitInfo, Func<PaintSet, bool> materialSelector = null)
        {
            // RaycastHit.textureCoord is only filled for MeshColliders. A miss (null collider)
            // returns false without logging. Like PaintUVDirect, every exit clears eraseFlag.
            if (hitInfo.collider != null)
            {
                if (hitInfo.collider is MeshCollider)
                {
                    return PaintUVDirect(brush, hitInfo.textureCoord, materialSelector);
                }
                else
                {
                    Debug.LogWarning("If you want to paint using a RaycastHit, need set MeshCollider for object.");
                    eraseFlag = false;
                    return false;
                }
            }
            eraseFlag = false;
            return false;
        }

        public bool EraseUVDirect(Brush brush, Vector2 uv, Func<PaintSet, bool> materialSelector = null)
        {
            // The flag is set right before the call, because PaintUVDirect clears it on every
            // exit.
            eraseFlag = true;
            return PaintUVDirect(brush, uv, materialSelector);
        }

        public bool Erase(Brush brush, RaycastHit hitInfo, Func<PaintSet, bool> materialSelector = null)
        {
            eraseFlag = true;
            return Paint(brush, hitInfo, materialSelector);
        }

        /// <summary>
        /// ペイントをリセットする。
        /// </summary>
        public void ResetPaint()
        {
            // Rebuilds the paint texture from the source, discarding every stroke and the undo
            // snapshot.
            ReleaseRenderTexture();
            SetRenderTexture();
        }

        /// <summary>
        /// メインペイントテクスチャをPNGに変換する
        /// </summary>
        /// <returns></returns>
        public byte[] SaveRenderTextureToPNG()
        {
            // The pixels are read back into a temporary Texture2D, which is destroyed once the
            // bytes are taken.
            var texture = GetTexture(paintSet.paintMainTexture);
            var bytes = texture.EncodeToPNG();
            Destroy(texture);
            return bytes;
        }

        /// <summary>
        /// メインペイントテクスチャを生バイナリに変換する
        /// </summary>
        /// <returns></returns>
        public byte[] SaveRenderTextureToRaw()
        {
            var texture = GetTexture(paintSet.paintMainTexture);
            var bytes = texture.GetRawTextureData();
            Destroy(texture);
            return bytes;
        }

        Texture2D GetTexture(RenderTexture renderTexture)
        {
            // ReadPixels reads from RenderTexture.active, so the target is made active first and
            // the previous one restored afterwards.
            var texture = new Texture2D(renderTexture.width, renderTexture.height);
            var previous = RenderTexture.active;
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = previous;
            return texture;
        }

        public bool Save()
        {
            // The PNG is written into the decal recorded by SetDecal; if that fails, nothing else
            // is updated.
            if (false == DecalLoader.UpdateTexture(_activeDecal, SaveRenderTextureToPNG()))
            {
                return false;
            }
            // The car is saved and its icon refreshed only when the edited decal is the one
            // currently on it.
            if (TuningSingelton<DecalController>.instance.CurrentDecal == _activeDecal)
            {
                GarageController.CurrentCar.Save();
                GarageController.UpdateCarIcon();
            }
            // The decal panel gets the updated decal whether or not it is on the car.
            Singleton<DecalPanel>.instance.Install(_activeDecal);
            
            return true;
        }
    }

}
