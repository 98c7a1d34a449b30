/*
 * A Graphic that renders no geometry, because it clears its mesh and ignores requests to rebuild
 * its material and vertices.
 */
using UnityEngine.UI;

namespace TeldeTor{
	

	// This class will be used for creating different empty holders, like for scroll element placeholder
    public class NonDrawingGraphicUN : Graphic{

        public override void SetMaterialDirty() { }
        public override void SetVerticesDirty() { }

        protected override void OnPopulateMesh(VertexHelper vh){
            vh.Clear();
        }
    }
}
