/*
 * Bit-flag item kinds that can be combined, with Nothing as zero.
 */
using System;

[Flags]
public enum GameItems
{
	Nothing = 0,
	EnginePerformance = 1,
	RaceFirstPosition = 2,
	JamLuckyGates = 4,
	CollectorMagnet = 8,
	Fuel = 16,
	Coins = 32
}
