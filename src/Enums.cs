namespace RaltaRo;

/// <summary>
/// The different types of notes that can be present
/// </summary>
public enum NoteTypes
{
    /// <summary>
    /// Default value is Tasks, not None, because Tasks is declared first.
    /// </summary>
    Tasks,
    Text,
    Draw,
    None,
    Website,
    File
};

/// <summary>
/// The types of searches that can be performed
/// </summary>
public enum SearchEnum
{
    Note,
    Workspace,
    Internal,
    Website,
    Page
};
