/*
 * Four field indexing behaviours, numbered 0 to 3; DontIndex is the zero default.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Audit
{
    public enum IndexFieldBehaviourEnum
    {
        DontIndex = 0,
        Index = 1,
        IndexAndAnalyze = 2,
        IndexWithStopAnalyze = 3
    }
}
