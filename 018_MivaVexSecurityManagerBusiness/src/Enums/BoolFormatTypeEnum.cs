/*
 * Three boolean display formats numbered 0–2; the Obsolete attribute makes the compiler warn at
 * each use.
 */
using System;

namespace MivaVex.SecurityManager.Business.Enums
{
    [Obsolete("Not used anymore")]
    public enum BoolFormatTypeEnum
    {
        TextOnly = 0,
        CheckmarkOnly = 1,
        CheckmarkAndCross = 2
    }
}
