using System;

namespace Unwilling.Ink
{
    /// <summary>
    /// The states that an Ink variable's value is compared with: BOOL_FULFILLED is a bool variable that is true.
    /// </summary>
    public sealed class VarTypes
    {
        public static readonly VarTypes BOOL_FULFILLED = new VarTypes();

        private VarTypes() { }

        private bool IsFulfilledBy(object inkValue)
        {
            return inkValue is bool boolValue ? boolValue : inkValue is int intValue && intValue != 0;
        }

        public static bool operator ==(object inkValue, VarTypes varType)
        {
            return !ReferenceEquals(varType, null) && varType.IsFulfilledBy(inkValue);
        }

        public static bool operator !=(object inkValue, VarTypes varType)
        {
            return !(inkValue == varType);
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => 0;
    }
}
