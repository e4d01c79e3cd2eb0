/*
 * Defines a small aggregate, child, event and value object for the mapper and unit-of-work tests.
 * Item is an aggregate root whose identity is its ItemId and which raises ItemCreated from Create.
 * Child is matched by its plain int Id, and Label compares by its text.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace Security.Tests.PointInfrastructure
{
    internal class ItemId : TypedIdValueBase
    {
        public ItemId(int value) : base(value) { }
    }

    internal class ItemCreated : DomainEvent { }

    /// <summary>An aggregate with one child list, as the Point modules write them.</summary>
    internal class Item : Entity, IAggregateRoot
    {
        public Item(int id) { Id = new ItemId(id); }

        public TypedIdValueBase Id { get; }

        public List<Child> Children { get; } = new List<Child>();

        public void Create() => AddDomainEvent(new ItemCreated());

        protected override IEnumerable<object> GetIdentityComponents() { yield return Id; }
    }

    internal class Child
    {
        public Child(int id, string name) { Id = id; Name = name; }
        public int Id { get; }
        public string Name { get; }
    }

    internal class Label : ValueObject
    {
        public Label(string text) { Text = text; }
        public string Text { get; }
        /// <summary>
        /// Two labels with the same text are equal, which is how the value-object sync matches
        /// rows.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents() { yield return Text; }
    }
}
