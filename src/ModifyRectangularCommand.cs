/*
 * An undoable rectangle change. Execute, and therefore Redo, sets the target's rect to the end
 * value, and Undo restores the start value.
 */
using UnityEngine;

public class ModifyRectangularCommand : Command
{
    Rectangular target;
    
    Rect startPos;
    Rect endPos;

    public ModifyRectangularCommand(Rectangular r, Rect from, Rect to)
    {
        startPos = from;
        endPos = to;
        target = r;
    }

    public override void Execute()
    {
        target.rect = endPos;
    }

    public override void Undo()
    {
        target.rect = startPos;
    }
}
