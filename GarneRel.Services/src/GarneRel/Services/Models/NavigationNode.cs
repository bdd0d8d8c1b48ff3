/*
 * A navigation tree node whose identity is its Id alone: Equals and GetHashCode read only Id, so a
 * HashSet or List.Contains matches nodes by Id whatever their other fields hold. Children holds
 * the nested nodes, and ParentId links a node back to its parent.
 */
using System;
using System.Collections.Generic;

namespace GarneRel.Services.Models
{
    public class NavigationNode
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        /// <summary>
        /// The constructor starts this as an empty list, so code can add children without a null
        /// check unless a caller sets it to null.
        /// </summary>
        public List<NavigationNode> Children { get; set; }
        public HashSet<CIGroup> AssignedADGroups { get; set; }
        public object Definition { get; set; }
        public string DisplayString { get; set; }
        public int Ordinal { get; set; }
        public bool Sealed { get; set; }
        public bool IsPublic { get; set; }
        public bool IsVisible { get; set; }
        public string Icon { get; set; }
        public string IconClass { get; set; }
        public bool HasImage { get; set; }
        public Guid LocationId { get; set; }
        public string LocationName { get; set; }
        public string LicenseRequired { get; set; }

        public NavigationNode()
        {
            this.Children = new List<NavigationNode>();
        }

        protected bool Equals(NavigationNode other)
        {
            return this.Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The runtime types must be the same, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((NavigationNode)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
