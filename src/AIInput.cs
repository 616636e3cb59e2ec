/*
 * Buffers simulated button and stick input for an AI-driven character and serves it through the
 * InputProvider overrides. During a frame, callers add buttons or set a stick direction in pending
 * buffers. A coroutine started in Start commits them at end of frame, so GetButton and
 * GetAnalogInput report the last completed frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Simulates input for the InputManager in order to
/// support simulated input from AI. 
/// Note: Inputs from AI are buffered so that for each frame
///       one may add new button inputs until the end-of-frame is
///       reached. At that point, all inputs will be interpreted
///       as one for the frame.
/// </summary>
public class AIInput : InputProvider
{
    protected bool pressingStick = false;
    public float minPressButtonTime = 0.1f;
    
    protected List<GameButton> pressedButtons = new List<GameButton>();
    protected List<GameButton> buttonMemory = new List<GameButton>();
    protected Vector2 inputVector = Vector2.zero;
	protected Vector2 analogMemory = Vector2.zero;
    
    public static Vector2 vRight
    {
        get { return new Vector2(1,0); }
    }
    public static Vector2 vLeft
    {
        get { return -vRight; }
    }
    
    void Start()
    {
        // Without this loop, GetButton stays false and GetAnalogInput stays zero.
        StartCoroutine(SwapInputBuffers());
    }
    
    public override Vector2 GetAnalogInput()
	{
		return analogMemory;
	}
    
    public override bool GetButton(GameButton button)
    {
        // Reads only the committed list, so a button added this frame shows after the next swap.
        return buttonMemory.Contains(button);
    }

    public void PressButton(GameButton button)
    {
        StartCoroutine(PressButtonImpl(button));
    }
    protected IEnumerator PressButtonImpl(GameButton button)
    {
        // Repeated presses of one button within a frame count once.
        if (pressedButtons.Contains(button))
            yield break;

        Timer t = new Timer(minPressButtonTime);
        while (t)
        {
            AddButton(button);
            yield break;
        }
    }
    protected void AddButton(GameButton b)
    {
        if (!pressedButtons.Contains(b))
            pressedButtons.Add(b);

        // Direction buttons also set one stick axis, so pressing left and up in one frame yields
        // (-1, 1).
        if (b == GameButton.left)
            inputVector.x = -1f;
        else if (b == GameButton.right)
            inputVector.x = 1f;
        else if (b == GameButton.up)
            inputVector.y = 1f;
        else if (b == GameButton.down)
            inputVector.y = -1f;
    }

    public void PressStick(Vector2 direction)
    {
        // Replaces the whole pending vector, including axes that direction buttons set earlier
        // this frame.
        inputVector = direction;
    }
    protected IEnumerator PressStickImpl(Vector2 direction)
    {
        pressingStick = true;

        Vector2 from = inputVector;
        Vector2 to = direction;
        Timer t = new Timer(minPressButtonTime);
        while (t)
        {
            Vector2.Lerp(from, to, t.progress);
            yield break;
        }

        pressingStick = false;
    }

    protected IEnumerator SwapInputBuffers()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Swapping reuses the old committed list as the pending one, and clearing it drops
            // last frame's buttons.
            List<GameButton> temp = buttonMemory;
            buttonMemory = pressedButtons;
            pressedButtons = temp;
            pressedButtons.Clear();

			analogMemory = inputVector;
			// A stick direction lasts one frame unless it is set again.
			inputVector = Vector2.zero;
        }
    }


}
