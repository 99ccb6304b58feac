namespace Wellano.Distillery.Common {
    /// <summary>
    ///     State which can be copied for use in the GUI.
    /// </summary>
    public interface IGUIState {
        /// <summary>
        ///     Gets a copy of this state for the GUI.
        /// </summary>
        IGUIState CopyForGUI { get; }
    }
}
