namespace RalleLin
{
	/// <summary>
	/// The base of all X-axis units
	/// </summary>
	public abstract class XAxisUnit : Unit
	{
	}
}
