/*
 * Undoable element creation. The first Execute builds the element, and later Redo calls re-enable
 * that same instance. Undo only disables it. OnDestroy, run when the command is dropped from
 * history, destroys the element's object.
 */
using UnityEngine;

public class CreateElementCommand : Command
{
    Vector2 c;
    CommandStack com;
    Rectangular parent;
    EditorElement spawn;
    Layer layer; 

    public CreateElementCommand(Vector2 center, CommandStack commands, Layer currentLayer, Rectangular p)
    {
        c = center;
        com = commands;
        parent = p;
        layer = currentLayer;
    }

    public override void Execute()
    {
        // A command that was undone keeps its element, so redo reuses it rather than making a
        // duplicate.
        if (spawn)
        {
            spawn.enabled = true;
        }
        else
        {
            spawn = EditorElement.Create(c, com, layer);
            spawn.parent = parent;
            spawn.Initialize();
        }
    }

    public override void Undo()
    {
        spawn.enabled = false;
    }

    public override void OnDestroy()
    {
        Utils.SafeDestroy(spawn.attachedObject);
    }
}
