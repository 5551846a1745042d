/*
 * A button that swaps its target graphic to a greyscale material while disabled and restores the
 * graphic's original material in every other state, before the normal transition runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGreyOnDisable : Button {

	protected Material _oldMaterial;
	protected Material greyScaleMat = null;
	
	protected override void Start() {
		base.Start();
		// The material is remembered once at Start and is restored whenever the button leaves the
		// disabled state.
		_oldMaterial = targetGraphic.material;

		greyScaleMat = Resources.Load<Material>("Materials/GreyScaleMat");
	}

	protected override void DoStateTransition(SelectionState state, bool instant) {
		// Until Start has loaded the greyscale material, transitions leave the material unchanged.
		if (greyScaleMat != null) {
			if (state == SelectionState.Disabled) {
				targetGraphic.material = greyScaleMat;
			} else {
				targetGraphic.material = _oldMaterial;
			}
		}

		base.DoStateTransition(state, instant);


	}
}
