/// <summary>
/// The project's parameterless callback. Being global, it is what "Action" means in the global
/// namespace's files, ahead of System.Action.
/// </summary>
public delegate void Action();
