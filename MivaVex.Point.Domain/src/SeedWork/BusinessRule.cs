namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// A named business rule: Type is its stable code, Title its readable description.
    /// </summary>
    public class BusinessRule
    {
        public string Type { get; }
        public string Title { get; }

        public BusinessRule(string type, string title)
        {
            Type = type;
            Title = title;
        }
    }
}
