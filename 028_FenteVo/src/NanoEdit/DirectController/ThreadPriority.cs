/*
 * Names seven priority levels, 0 to 6, matching TThreadPriorityCOM value for value.
 */
namespace FenteVo.NanoEdit.DirectController
{
    public enum ThreadPriority
    {
        Higher = 4,
        Highest = 5,
        Idle = 0,
        Lower = 2,
        Lowest = 1,
        Normal = 3,
        TimeCritical = 6
    }
}
