/*
 * Attaches an InkCanvas to a GameObject and hands it a list of paint settings once the canvas
 * raises OnCanvasAttached. The object is switched off around AddComponent, because Unity does not
 * run a new component's Awake while its object is inactive, so the handler is registered first. A
 * single-setting overload wraps its argument in a one-element list.
 */
using System.Collections.Generic;


namespace Es.InkPainter
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// Attaches InkCanvas component to GameObject.
        /// You can set the PaintSetting property to the returned instance.
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="paintDatas"></param>
        /// <returns></returns>
        public static InkCanvas AddInkCanvas(this UnityEngine.GameObject gameObject, List<InkCanvas.PaintSet> paintDatas)
        {
            // A null or empty list attaches nothing and returns null.
            if (paintDatas == null || paintDatas.Count == 0)
            {
                UnityEngine.Debug.LogError("Parameter is null or empty.");
                return null;
            }

            //事前に非表示にして、初期化されるのを抑制する
            bool activeFlag = gameObject.activeSelf;
            gameObject.SetActive(false);

            var inkCanvas = gameObject.AddComponent<InkCanvas>();
            if (inkCanvas == null)
            {
                UnityEngine.Debug.LogError("Could not attach InkCanvas to GameObject.");
                // The failure path must also restore the original active state.
                gameObject.SetActive(activeFlag);
                return null;
            }

            inkCanvas.OnCanvasAttached += (InkCanvas canvas) =>
            {
                canvas.PaintDatas = paintDatas;
            };

            // If the object was inactive beforehand, it stays inactive and the canvas initializes
            // on its later activation.
            gameObject.SetActive(activeFlag);

            return inkCanvas;
        }

        public static InkCanvas AddInkCanvas(this UnityEngine.GameObject gameObject, InkCanvas.PaintSet paintData)
        {
            if (paintData == null)
            {
                UnityEngine.Debug.LogError("Parameter is null or empty.");
                return null;
            }
            return AddInkCanvas(gameObject, new List<InkCanvas.PaintSet>() { paintData });
        }
    }
}
