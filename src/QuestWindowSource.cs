/// <summary>
/// Two sources: Default is 0, the value an unset field holds, and Paywall is 1.
/// </summary>
public enum QuestWindowSource
{
	Default,
	Paywall
}
