/*
 * Default-value modes for date-time columns; None is 3, the two other bits combined.
 */
namespace Torlador.Melbetro.ORM.ClassModel;
public enum DateTimeDefaultValueTypes
{
    Null = 0,
    CurrentTimeSpan = 0x1,
    CurrentTimeSpanOnUpdate = 0x2,

    None = 0x3
}
