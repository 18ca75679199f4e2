/*
 * A plain marker attribute with two flag fields and no behaviour of its own.
 */
using System;

namespace Prinonor.Common.Mono
{
    public class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
