/*
 * Serializable record of one part's name and copy count inside a pack, with value equality over
 * both fields and a way to replace the name with an encrypted form.
 */
using System;

namespace Telnedex.ProcessingHistory
{
    [Serializable]
    public class PartInPackInfo
    {
        public string PartName;
        public int NumCopies;

        public PartInPackInfo()
        {
        }

        public PartInPackInfo(string partName, int numCopies)
        {
            this.PartName = partName;
            this.NumCopies = numCopies;
        }

        /// <summary>
        /// Only PartName is replaced, with whatever DbgEncrypt.Encrypt returns; NumCopies keeps its
        /// value.
        /// </summary>
        public void AnonymizeYourself()
        {
            PartName = DbgEncrypt.Encrypt(PartName, true);
        }

        public bool Equals(PartInPackInfo other)
        {
            if ((object)other == null)
                return false;
            return PartName == other.PartName
                && NumCopies == other.NumCopies;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as PartInPackInfo);
        }

        public static bool operator ==(PartInPackInfo pipi1, PartInPackInfo pipi2)
        {
            // Two null references compare equal and a null on the left alone gives false; a
            // non-null left defers to Equals, which returns false for a null right.
            if ((object)pipi1 == null)
            {
                if ((object)pipi2 != null)
                    return false;
                return true;
            }
            return pipi1.Equals(pipi2);
        }

        public static bool operator !=(PartInPackInfo pipi1, PartInPackInfo pipi2)
        {
            return !(pipi1 == pipi2);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
