namespace Pt2Dcheck
{
	/// <summary>
	/// What follows a stepped variable change (VarChangeEventInfo.eventType).
	/// </summary>
	public enum VarChangeEventType
	{
		undefined
	}
}
