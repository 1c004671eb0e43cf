/// <summary>
/// A fight action run through one Execute call with no arguments and no result.
/// </summary>
public interface IFightCommand
{
	void Execute();
}
