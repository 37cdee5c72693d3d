/*
 * Pairs one SkiaSharp path with the SKColor that goes with it.
 */
using SkiaSharp;

namespace DorraNor.Models;

public class SKDrawingPathData
{
	public SKPath Path { get; set; }

	public SKColor Color { get; set; }
}
