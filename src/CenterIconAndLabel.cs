/*
 * Shifts an NGUI label and its icon sideways together so the pair sits centered by the difference
 * of their widths. Awake records the authored local positions once and centers right away;
 * CenterItems can be called again after the text or sprite changes, because it always starts over
 * from those recorded positions.
 */
using UnityEngine;

public class CenterIconAndLabel : MonoBehaviour {
	public UILabel label;
	public UISprite icon;
	
	private Vector3 iconStartPos;
	private Vector3 labelStartPos;
	
	void Awake() {
		
		this.labelStartPos = this.label.transform.localPosition;
		this.iconStartPos = this.icon.transform.localPosition;
		this.CenterItems();
		
	}
	
	/// <summary>
	/// Resetting to the stored positions first keeps repeated calls from adding shifts together.
	/// Both items move by half the width difference, to the left when the label is wider: an icon
	/// 40 wide and a label 100 wide give a distance of 30, so both move 30 units left.
	/// </summary>
	public void CenterItems() {
		
		this.label.transform.localPosition = this.labelStartPos;
		this.icon.transform.localPosition = this.iconStartPos;
		
		float offset = 0;
		
		if(this.label.transform.localPosition.x > 0) offset += this.label.transform.localPosition.x;
		else offset += -this.label.transform.localPosition.x;
		if(this.icon.transform.localPosition.x > 0) offset += this.icon.transform.localPosition.x;
		else offset += -this.icon.transform.localPosition.x;
		
		float iconSize = this.icon.localSize.x;
		float labelSize = this.label.localSize.x;
		
		iconSize += offset * 0.5f;
		labelSize += offset * 0.5f;
		
		float distance = 0f;
		
		// Equal sizes need no shift, so the method returns with both items at their start
		// positions.
		if(iconSize > labelSize) distance = (iconSize - labelSize) * 0.5f;
		else if(labelSize > iconSize) distance = (labelSize - iconSize) * 0.5f;
		else return;
		
		Vector3 shiftLeft = new Vector3(distance, 0f, 0f);
		Vector3 shiftRight = new Vector3(distance, 0f, 0f);
		
		if(labelSize > iconSize) {
			this.label.transform.localPosition -= shiftRight;
			this.icon.transform.localPosition -= shiftLeft;
		}
		else {
			this.label.transform.localPosition += shiftRight;
			this.icon.transform.localPosition += shiftLeft;
		}
	}

}
