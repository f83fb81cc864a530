/// <summary>
/// Marks something that loads (WWWLoaderEx). No caller reads progress through it, so it has no members.
/// </summary>
public interface IProgress
{
}
