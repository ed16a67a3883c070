/*
 * Holds a damage modifier as a multiplier plus a flat addend, applied as damage*factor + const in
 * either operand order. Adding two modifiers combines their bonuses.
 */
namespace valriren
{
    public class DamageFactorValue
    {
        public float constValue;
        public float factorValue = 1f;

        public DamageFactorValue(float f, float c)
        {
            factorValue = f;
            constValue = c;
        }

        public DamageFactorValue():this(1,0)
        {
            
        }

        public static DamageFactorValue defaultFactor
        {
            get
            {
                // Builds a new instance on each read, which + may then modify.
                return new DamageFactorValue(1, 0);
            }

        }

        public static DamageFactorValue operator +(DamageFactorValue l, DamageFactorValue r)
        {
            // A null side returns the other. Otherwise the left operand is changed in place and
            // returned: factors 1.2 and 1.3 give 1.5, and the constants add.
            if (l == null)
            {
                return r;
            }
            if (r == null)
            {
                return l;
            }
            l.factorValue += r.factorValue - 1;
            l.constValue += r.constValue;

            return l;
        }

        public static float operator *(float damage, DamageFactorValue r)
        {
            if (r == null)
            {
                return damage;
            }
            // For example, 100 with factor 1.5 and constant 10 gives 160; a null modifier leaves
            // damage unchanged.
            return damage * r.factorValue + r.constValue;
        }

        public static float operator *(DamageFactorValue l, float damage)
        {
            if (l == null)
            {
                return damage;
            }
            return damage * l.factorValue + l.constValue;
        }
    }
}
