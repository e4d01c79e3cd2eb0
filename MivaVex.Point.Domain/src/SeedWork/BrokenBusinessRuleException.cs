namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Thrown when an operation would break a business rule; the violation names the rule.
    /// </summary>
    public class BrokenBusinessRuleException : DomainException
    {
        public BusinessRuleViolation BrokenRule { get; }

        public BrokenBusinessRuleException(BusinessRuleViolation brokenRule)
            : base(brokenRule.Details)
        {
            BrokenRule = brokenRule;
        }
    }
}
