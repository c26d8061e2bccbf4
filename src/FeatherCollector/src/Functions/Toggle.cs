/*
 * Two-state switch whose On and Off map to 1 and 0.
 */
namespace FeatherCollector.Functions;

public enum Toggle
{
	On = 1,
	Off = 0
}
