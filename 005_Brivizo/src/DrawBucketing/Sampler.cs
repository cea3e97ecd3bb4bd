/*
 * Identifies a sampler by name and index and gives it value equality, so two samplers match only
 * when both fields are equal; the hash combines both fields with XOR.
 */
using System;

namespace Brivizo.DrawBucketing
{
    public readonly struct Sampler : IEquatable<Sampler>
    {
        public readonly string Name;
        public readonly int Index;
        public Sampler(string name, int index)
        {
            this.Name = name;
            this.Index = index;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }

            // The as-cast to a nullable yields null for any object that is not a boxed Sampler, so
            // such objects compare unequal.
            Sampler? b = obj as Sampler?;
            if (b == null) {
                return false;
            }

            return Name == b.Value.Name && Index == b.Value.Index;
        }

        public bool Equals(Sampler b)
        {
            return Name == b.Name && Index == b.Index;
        }


        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ Index.GetHashCode();
        }

        public static bool operator ==(Sampler lhs, Sampler rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(Sampler lhs, Sampler rhs)
        {
            return !lhs.Equals(rhs);
        }


    }
}
