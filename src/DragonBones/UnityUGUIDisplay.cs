/*
 * Shows a skeletal-animation mesh inside a UI canvas: the graphic builds no geometry of its own
 * and hands the externally filled sharedMesh to its CanvasRenderer on every frame and on each
 * pre-render rebuild. The optional texture override takes precedence over the material's texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    /**
     * @internal
     * @private
     */
    public class UnityTextureData : TextureData
    {
        public UnityTextureData()
            : base()
        {
        }
    }
}


namespace DragonBones
{
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        [HideInInspector]
        public Mesh sharedMesh;

        private Texture _Texture;

        /// <summary>
        /// Falls back to the material's texture until a texture has been assigned.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                return _Texture == null ? material.mainTexture : _Texture;
            }
        }

        public Texture texture
        {
            get
            {
                return _Texture;
            }

            set
            {
                if (_Texture == value)
                {
                    return;
                }

                _Texture = value;
                // Assigning a different texture marks the material dirty, so the canvas binds the
                // new texture on its next update.
                SetMaterialDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Leaves the vertex helper empty, because the geometry always comes from sharedMesh.
            vh.Clear();
        }
        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);
            // A culled renderer gets no mesh.
            if (canvasRenderer.cull)
            {
                return;
            }
            if (update == CanvasUpdate.PreRender)
            {
                canvasRenderer.SetMesh(sharedMesh);
            }
        }
        void Update()
        {
            // Pushing the mesh every frame shows animation changes to sharedMesh even when no
            // canvas rebuild is queued.
            canvasRenderer.SetMesh(sharedMesh);
        }
    }
}
