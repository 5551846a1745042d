// Stand-in for the Unity engine: canvas, graphics and mesh effects as plain holders (nothing is drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit = 100;
        public float scaleFactor = 1;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        /// False lets taps pass through this object and its children (EventSystem.Click ignores them).
        public bool blocksRaycasts = true;
    }

    public class CanvasRenderer : Component
    {
        public bool cull;
        Mesh mMesh;

        public void SetMesh(Mesh mesh)
        {
            mMesh = mesh;
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout,
        Layout,
        PostLayout,
        PreRender,
        LatePreRender,
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// Added on first use, as Unity's RequireComponent would have.
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer renderer = GetComponent<CanvasRenderer>();
                if (renderer == null)
                {
                    renderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return renderer;
            }
        }

        /// <summary>
        /// Always null in this stub; Unity's Graphic returns a white texture when none is set.
        /// </summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public virtual void SetMaterialDirty()
        {
        }

        /// Nothing rebuilds graphics here, as nothing is drawn.
        public virtual void Rebuild(CanvasUpdate update)
        {
        }

        /// <summary>
        /// Only clears here; Unity's Graphic also adds a quad for its rect in its color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;

        public override Texture mainTexture
        {
            get { return texture; }
        }
    }

    /// Vertices kept as a triangle list: every three vertices make one triangle.
    public class VertexHelper
    {
        List<UIVertex> mVertices = new List<UIVertex>();

        public int currentVertCount
        {
            get { return mVertices.Count; }
        }

        public void Clear()
        {
            mVertices.Clear();
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            mVertices.AddRange(verts);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(mVertices);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);

        /// <summary>
        /// Empty in this stub, so no shadow is added; Unity's Shadow appends copies of the vertices
        /// offset by effectDistance in effectColor.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }
}
