/// <summary>
/// Called when a subtitle ends, with the step to go on to.
/// </summary>
public delegate void Callback(int next);
