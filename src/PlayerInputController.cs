/*
 * Maps GameButton queries and analog movement onto Unity input axes and buttons, with every axis
 * and button name held in a public field.
 */
using UnityEngine;

public class PlayerInputController : InputProvider{

	public string horizontalAxis="Horizontal";
	public string verticalAxis="Vertical";

	public string sideStepButton="Sidestep";
	public string jumpButton="Jump";
	public string blockButton="Block";
	
	public string construct1="Construct1";
	public string construct2="Construct2";
	public string construct3="Construct3";
	public string construct4="Construct4";
	public string construct5="Construct5";
	public string construct6="Construct6";
	public string construct7="Construct7";
	public string construct8="Construct8";
	public string construct9="Construct9";
	public string construct0="Construct0";
	public string autoSelect="AutoSelect";
	public string useConstructButton="Use";

	/// <summary>
	/// Directions come from the sign of the raw vertical or horizontal axis, the rest from
	/// Input.GetButton, which is true while the button is held; any GameButton without a case here
	/// returns false.
	/// </summary>
	public override bool GetButton(GameButton button){
		bool value=false;

		switch(button){
			
			// GetAxisRaw skips smoothing, so any positive reading counts as pressed, and up and
			// down can never both be true at once.
			case GameButton.up:
				value=Input.GetAxisRaw(verticalAxis)>0;
			break;
			
			case GameButton.down:
				value=Input.GetAxisRaw(verticalAxis)<0;
			break;
			
			case GameButton.left:
				value=Input.GetAxisRaw(horizontalAxis)<0;
			break;
			
			case GameButton.right:
				value=Input.GetAxisRaw(horizontalAxis)>0;
			break;
			
			case GameButton.block:
				value=Input.GetButton(blockButton);
			break;
			
			case GameButton.jump:
				value=Input.GetButton(jumpButton);
			break;

			case GameButton.sideStep:
				value=Input.GetButton(sideStepButton);
			break;

			case GameButton.construct1:
				value=Input.GetButton(construct1);
			break;

			case GameButton.construct2:
				value=Input.GetButton(construct2);
			break;

			case GameButton.construct3:
				value=Input.GetButton(construct3);
			break;

			case GameButton.construct4:
				value=Input.GetButton(construct4);
			break;

			case GameButton.construct5:
				value=Input.GetButton(construct5);
			break;

			case GameButton.construct6:
				value=Input.GetButton(construct6);
			break;

			case GameButton.construct7:
				value=Input.GetButton(construct7);
			break;

			case GameButton.useConstruct:
				value=Input.GetButton(useConstructButton);
			break;

			case GameButton.autoSelect:
				value=Input.GetButton(autoSelect);
			break;

		}

		return value;
	}

	/// <summary>
	/// Unlike the direction cases above, this uses smoothed GetAxis, so values ramp toward the
	/// current input instead of jumping, each within Unity's -1 to 1 axis range.
	/// </summary>
	public override Vector2 GetAnalogInput(){
		float h=Input.GetAxis(horizontalAxis);
		float v=Input.GetAxis(verticalAxis);
		return new Vector2(h, v);
	}
}
