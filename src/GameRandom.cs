/*
 * Linear congruential generator whose state is the public Seed. It is seeded from
 * Environment.TickCount unless Seed is set.
 */
using System;

public class GameRandom
{
	public GameRandom() { Seed = Environment.TickCount; }

	public int Seed { get; set; }

	public int GetNext()
	{
		// Wraps on overflow in C#'s default unchecked context. From Seed 0: Seed becomes 2531011,
		// and the method returns (2531011 >> 16) & 0x7FFF = 38. The mask keeps results in 0..32767
		// even when Seed is negative.
		Seed = (Seed * 214013) + 2531011;
		return (Seed >> 16) & 0x7FFF;
	}

	public int Range(int min, int max)
	{
		// Returns min up to max-1. max equal to min divides by zero.
		return min + GetNext() % (max - min);
	}
	
	public int Range(int max)
	{
		return GetNext() % max;
	}
}
