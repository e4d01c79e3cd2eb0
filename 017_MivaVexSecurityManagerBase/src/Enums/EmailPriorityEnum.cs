namespace MivaVex.SecurityManager.Base.Enums
{
   /// <summary>
   /// Normal is 1, not 0, so a default zero value means Low.
   /// </summary>
   public enum EmailPriorityEnum
    {
        Low = 0,
        Normal = 1,
        High = 2,

        // Names other parts use for the members above: each stands for the same value.
        normal = Normal
    }
}
