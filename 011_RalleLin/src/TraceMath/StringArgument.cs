/*
 * Constant argument that holds a string and returns it unchanged as every description, as its
 * value and from ToString. Equality and the hash code both come from the string contents, so two
 * arguments with the same text compare equal and hash alike.
 */
using System;

namespace RalleLin.TraceMath
{
    class StringArgument : ConstantArgument, IEquatable<StringArgument>
    {
        public StringArgument(string value)
        {
            this.contents = value;
        }
        protected override string TypeName { get { return "string"; } }

        public string Contents { get { return this.contents; } }

        public override string CompactDescription()
        {
            return this.contents;
        }

        public override string FullDescription()
        {
            return this.contents;
        }

        public override string ParsableString()
        {
            return this.contents;
        }

        public override object GetValue()
        {
            return this.contents;
        }

        public override int GetHashCode()
        {
            return this.contents.GetHashCode();
        }

        public override bool Equals(object other)
        {
            // Any object that is not a StringArgument, including null, compares unequal.
            StringArgument stringOther = other as StringArgument;
            if (stringOther == null)
            {
                return false;
            }
            return this.Equals(stringOther);
        }

        public bool Equals(StringArgument other)
        {
            // string.Equals compares ordinally, so differences in case or culture count.
            return this.contents.Equals(other.contents);
        }

        public override bool IsScalar { get { return false; } }

        public override string ToString()
        {
            return this.contents;
        }

        public override void OnUpdatedTrace(){}

        string contents;
    }
}
