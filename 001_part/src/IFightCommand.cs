// One fight action: FightManager.SendCommand runs it at once.
public interface IFightCommand
{
	void Execute();
}
