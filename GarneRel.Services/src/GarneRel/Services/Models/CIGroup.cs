/*
 * A directory group record whose identity is its Id alone: Equals and GetHashCode both read only
 * Id, so copies with a different Domain or different names still match.
 */
using System;

namespace GarneRel.Services.Models
{
    public class CIGroup
    {
        public Guid Id { get; set; }
        public string Domain { get; set; }
        public string UserName { get; set; }

        public string DistinguishedName { get; set; }

        protected bool Equals(CIGroup other)
        {
            return Id.Equals(other.Id);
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
            // The exact runtime type must match, so a subclass instance never equals a base
            // instance, even with the same Id.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((CIGroup)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
