/*
 * A single tagged MouseInteraction object polls the mouse every frame in the UpdateMouse coroutine
 * and forwards events, by SendMessage, to subscribed rectangles. Hover messages go to the enabled
 * rectangle with the lowest depth under the pointer, and only while the left button is up. A press
 * fixes the active rectangle, which then receives the button, drag and release messages. The
 * object also draws a custom pointer texture and hides the system cursor whenever a texture is
 * set. Create must run first, since Init fills the pointer table and starts the coroutine, and the
 * static members find the instance by its tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MouseInteraction : MonoBehaviour {

    public enum Pointer
    {
        normal,
        translate,
        scale,
        rotate,
        pivot
    }

    float pointerRotation;

    Rectangular activeRectangular;
    Rectangular hoverRectangular;

    Texture2D pointer;
    /// <summary>
    /// This is static, so mousePointer can read it without looking up the instance.
    /// </summary>
    static Pointer currentPointer = Pointer.normal;

    List<Rectangular> subscribed = new List<Rectangular>();
    Dictionary<Pointer, Texture2D> pointers = new Dictionary<Pointer, Texture2D>();
    float pointerScale = 1f;

    public static Vector2 mousePosition
    {
        get
        {
            // Input counts y from the bottom of the screen. Flipping it gives GUI coordinates,
            // with the origin at the top left.
            return new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y );
        }
    }

    void SubscribeRect(Rectangular r)
    {
        subscribed.Add(r);
    }

    void UnsubscribeRect(Rectangular r)
    {
        // Clearing these stops messages going to a rectangle that is no longer subscribed.
        if (hoverRectangular == r)
            hoverRectangular = null;

        if (activeRectangular == r)
            activeRectangular = null;

        subscribed.Remove(r);
    }

    void ChangePointer(Pointer p)
    {
        currentPointer = p;
        pointer = pointers[p];
        // A null texture for a mode shows the system cursor and disables the component, so OnGUI
        // draws nothing. The coroutine keeps running while the component is disabled.
        Screen.showCursor = (pointer == null);
        enabled = (pointer != null);
    }

    void Init
    (
        Texture2D normal,
        Texture2D translate,
        Texture2D scale,
        Texture2D rotate,
        Texture2D pivot
    )
    {
        pointers[Pointer.normal] = normal;
        pointers[Pointer.translate] = translate;
        pointers[Pointer.scale] = scale;
        pointers[Pointer.rotate] = rotate;
        pointers[Pointer.pivot] = pivot;

        // No pointer texture is chosen yet, so nothing may be drawn until ChangePointer runs.
        enabled = false;
        
        StartCoroutine("UpdateMouse");
    }

    Rectangular GetActive(Vector2 mouse)
    {
        // The lowest depth wins. On equal depths, the earliest subscriber is kept.
        float depth = float.PositiveInfinity;
        Rectangular target = null;
        foreach (var r in subscribed)
        {
            if (r.attachedObject && r.enabled)
            {
                if (r.interactionArea.Contains(mouse))
                {
                    if (r.depth < depth)
                    {
                        depth = r.depth;
                        target = r;
                    }
                }
            }
        }
        return target;
    }

    void Send(string s, Vector2 pos)
    {
        // Drag and release messages go to whichever rectangle took the press and never retarget
        // or fire click-outside, so a drag that leaves the rectangle keeps moving it and ends on it.
        if (s == "OnLeftButtonDown" || s == "OnRightButtonDown")
        {
            // The hover target can be null. Then a press on empty space only sends click-outside
            // to every rectangle, and no button messages follow.
            activeRectangular = hoverRectangular;
            foreach (var r in subscribed)
            {
                if (r.attachedObject && r.enabled && r != activeRectangular)
                {
                    r.attachedObject.SendMessage( "OnClickOutsideContext", pos, SendMessageOptions.DontRequireReceiver );
                }
            }
        }
        
        if (activeRectangular != null)
        {
            activeRectangular.attachedObject.SendMessage( s, pos, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    void OnGUI()
    {
        // This places the pointer above all other GUI.
        GUI.depth = -11000;

        Vector2 pivot = Vector2.zero;
        
        // Non-normal pointers are centred on the mouse and rotated about it. The normal pointer is
        // drawn with its top-left corner at the mouse.
        if (pointer != pointers[Pointer.normal])
        {
            pivot = -new Vector2(pointer.width * pointerScale, pointer.height * pointerScale) * 0.5f;
            GUIUtility.RotateAroundPivot(pointerRotation, mousePosition);
        }
        
        GUI.DrawTexture(new Rect(mousePosition.x + pivot.x, mousePosition.y + pivot.y, pointer.width * pointerScale, pointer.height * pointerScale), pointer);
    }
    
    IEnumerator UpdateMouse()
    {
        while(true)
        {
            // Waiting first makes every check run once per frame, after that frame's input is set.
            yield return null;

            // An active rectangle that was disabled, for example by an undo, stops receiving
            // messages.
            if (activeRectangular != null && !activeRectangular.enabled)
            {
                activeRectangular = null;
            }

            Vector2 pos = mousePosition;
            
            // Hover is frozen while the left button is held, so a drag keeps its target and the
            // drag mode chosen before the press.
            if (!Input.GetMouseButton(0))
            {
                Rectangular newRect = GetActive(pos);
                if (hoverRectangular != newRect)
                {
                    if (hoverRectangular != null && hoverRectangular.attachedObject)
                        hoverRectangular.attachedObject.SendMessage( "OnStopHover", pos, SendMessageOptions.DontRequireReceiver );

                    hoverRectangular = newRect;

                    if (hoverRectangular != null && hoverRectangular.attachedObject)
                        hoverRectangular.attachedObject.SendMessage( "OnStartHover", pos, SendMessageOptions.DontRequireReceiver );
                }
                else if (hoverRectangular != null)
                {
                    hoverRectangular.attachedObject.SendMessage( "OnHover", pos, SendMessageOptions.DontRequireReceiver );
                }
            }
            
            // In the frame of a press, both Down and then Drag are sent with the same position,
            // because GetMouseButton is already true.
            if (Input.GetMouseButtonDown(0))            Send( "OnLeftButtonDown", pos );
            if (Input.GetMouseButtonUp(0))              Send( "OnLeftButtonUp", pos );
            if (Input.GetMouseButton(0))                Send( "OnLeftButtonDrag", pos );

            if (Input.GetMouseButtonDown(1))            Send( "OnRightButtonDown", pos );
            if (Input.GetMouseButtonUp(1))              Send( "OnRightButtonUp", pos );
            if (Input.GetMouseButton(1))                Send( "OnRightButtonDrag", pos );
        }
    }

    public static MouseInteraction Create
    (
        Texture2D normal,
        Texture2D translate,
        Texture2D scale,
        Texture2D rotate,
        Texture2D pivot
    )
    {
        // The tag makes this a singleton. A later Create returns the existing instance and ignores
        // the textures it is given.
        GameObject g = GameObject.FindWithTag("MouseInteraction");
        MouseInteraction result = null;
        if (g == null)
        {
            g = new GameObject("MouseInteraction");
            result = g.AddComponent<MouseInteraction>();
            result.Init(normal, translate, scale, rotate, pivot);
            g.tag = "MouseInteraction";
        }
        else
        {
	        result = g.GetComponent<MouseInteraction>();
        }
        return result;
    }

    static MouseInteraction interaction
    {
        get
        {
            // Each static access repeats the tag lookup, so the tagged object must exist before
            // Subscribe or the pointer setters are used.
            var g = GameObject.FindWithTag("MouseInteraction");
            return g.GetComponent<MouseInteraction>();
        }
    }

    public static void Subscribe(Rectangular r)
    {
		interaction.SubscribeRect(r);
    }

    public static void Unsubscribe(Rectangular r)
    {
		interaction.UnsubscribeRect(r);
    }

    public static float rotation
    {
        set
        {
            interaction.pointerRotation = value;
        }
    }

    public static Pointer mousePointer
    {
        get
        {
            return currentPointer;
        }
        set
        {
            interaction.ChangePointer(value);
        }
    }
}
