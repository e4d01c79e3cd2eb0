namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// One breach of a business rule, with details of this case. Without details, the rule's
    /// title describes it.
    /// </summary>
    public class BusinessRuleViolation
    {
        public BusinessRule BusinessRule { get; }
        public string Details { get; }

        private BusinessRuleViolation(BusinessRule businessRule, string details)
        {
            BusinessRule = businessRule;
            Details = details;
        }

        public static BusinessRuleViolation FromRule(BusinessRule rule, string details = null)
        {
            return new BusinessRuleViolation(rule, details ?? rule.Title);
        }
    }
}
