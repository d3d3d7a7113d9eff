/*
 * Serializable record of one adjustable value: its range, current value and step, defaulting to 0
 * to 1 in steps of 0.1.
 */
using System;

namespace Pt2Dcheck
{
	/// <summary>
	/// Class VarChangeEventInfo : 
	/// </summary>
	[Serializable]
	public class VarChangeEventInfo
	{
		public string itemName = "";
		public string paramName = "";
		public double min = 0.0;
		public double max = 1.0;
		public double current = 0.0;
		public double step = 0.1;
		public VarChangeEventType eventType = VarChangeEventType.undefined;
	}

}
