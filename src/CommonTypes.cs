using System;

namespace Lanrovia.Common
{
    /// <summary>
    /// An edit that can be undone and redone.
    /// </summary>
    public interface ITorsaviaCommand
    {
        bool Execute();
        bool Undo();
        bool Redo();
    }

    public interface CmIPinnable
    {
        bool IsPinned { get; set; }
    }

    public delegate void ErrorHandler(string message, Exception ex);
}
