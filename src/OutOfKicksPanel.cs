/// <summary>
/// Inherits all behaviour from PostMatchFailPanel unchanged, declaring no members of its own.
/// </summary>
public class OutOfKicksPanel : PostMatchFailPanel
{}
