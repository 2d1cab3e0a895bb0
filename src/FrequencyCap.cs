/*
 * Holds a cool-down span and a cap size, both set by the constructor.
 */
using System;
using UniRx;

public class FrequencyCap {
	public TimeSpan coolDown;
	public long capSize;

	public FrequencyCap (TimeSpan _coolDown, long _capSize)
	{
		coolDown = _coolDown;
		capSize = _capSize;
	}
}
