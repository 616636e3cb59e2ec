/*
 * An undo and redo history. CommandStack keeps executed commands in a list, with a pointer to the
 * last applied one. Execute first drops every command above the pointer, calling OnDestroy on
 * each, then runs and appends the new command. Undo and Redo move the pointer and step over
 * commands flagged as discarded. A command that discards itself during Execute is not recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Command
{
    bool _discard;

    public bool discard { get { return _discard; } }

    public abstract void Execute();
    public abstract void Undo();

    public virtual void Redo()
    {
        Execute();
    }

    public void Discard()
    {
        _discard = true;
    }

    public virtual void OnDestroy()
    {

    }
}

public class CommandStack
{
    /// <summary>
    /// Index of the last applied command. A value of -1 means nothing is applied, so Undo does
    /// nothing.
    /// </summary>
    int pointer;
    List<Command> stack = new List<Command>();

    public CommandStack()
    {
        pointer = -1;
    }

    public void Execute(Command com)
    {
        if (com.discard)
            return;

        // A new command after an undo throws away the redo branch.
        if (pointer < stack.Count - 1)
        {
            for (int i = pointer + 1; i < stack.Count; ++i)
            {
                stack[i].OnDestroy();
            }
            stack.RemoveRange(pointer + 1, stack.Count - (pointer + 1));
        }

        com.Execute();

        // The flag is checked again because Execute itself may discard the command.
        if (!com.discard)
        {
            stack.Add(com);
            pointer = stack.Count - 1;
        }
    }

    public void Undo()
    {
        if (pointer >= 0)
        {
            Command com;
            // Each pass steps one entry down. It stops after undoing a live command or at the
            // bottom, so discarded entries are never left as the current step.
            do
            {
                com = stack[pointer];
                if (!com.discard)
                    com.Undo();
                --pointer;
            }
            while (com.discard && pointer >= 0);
        }
    }

    public void Redo()
    {
        if (pointer < stack.Count - 1)
        {
            Command com;
            do
            {
                ++pointer;
                com = stack[pointer];
                if (!com.discard)
                    com.Redo();
            }
            while (com.discard && pointer < stack.Count - 1);
        }
    }
}
