/*
 * Adapts a tk2dTextMesh to the ActionTransformTarget base. Position handling stays on the base
 * transform. Color and visibility go to the text mesh and its Renderer, and scale goes to either
 * the transform or the mesh.
 */
using UnityEngine;

namespace Alpha
{
    public sealed class ActionTk2dTextMeshTarget : ActionTransformTarget {
        tk2dTextMesh _target;
        bool _transformScale;

        public ActionTk2dTextMeshTarget(tk2dTextMesh t, bool transformScale=true, bool local=true)
            : base(t.transform, local) {
            _target = t;
            _transformScale = transformScale;
        }

        /// <summary>
        /// When transformScale is false, scale reads and writes the text mesh's own scale field and
        /// leaves the transform's scale untouched.
        /// </summary>
        public override Vector3 Scale {
            get {
                return _transformScale ? base.Scale : _target.scale;
            }
            set {
                if (_transformScale)
                    base.Scale = value;
                else
                    _target.scale = value;
            }
        }

        public override Color Color {
            get {
                return _target.color;
            }
            set {
                _target.color = value;
            }
        }

        public override bool Visible {
            get {
                return _target.GetComponent<Renderer>().enabled;
            }
            set {
                _target.GetComponent<Renderer>().enabled = value;
            }
        }
    }
}
