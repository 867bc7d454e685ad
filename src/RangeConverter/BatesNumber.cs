/*
 * Represents a page identifier as a text prefix followed by a zero-padded number, parsed from a
 * string or built from its parts. Parsing splits off the run of trailing digits, and ToString puts
 * the prefix and padded value back together. NextNumber, Equals and IncrementBates let the
 * converters test for consecutive pages and walk through them.
 */
using System;

namespace RangeConverter
{
    class BatesNumber
    {
        private string _prefix;
        private int _numericValue;
        /// <summary>
        /// Width of the numeric tail as written, kept so that leading zeros survive formatting; it
        /// is also part of equality.
        /// </summary>
        private int _numberOfDigits;

        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value; }
        }
        public int NumericValue
        {
            get { return _numericValue; }
        }
        public int NumberOfDigits 
        {
            get { return _numberOfDigits; }
            set { _numberOfDigits = value; }
        }        
        public BatesNumber NextNumber 
        {
            // Returns a new instance and leaves this one unchanged, so for example ABC0099 gives
            // ABC0100.
            get { return new BatesNumber(_prefix, _numericValue + 1, _numberOfDigits); }
        }


        public BatesNumber(string CompositeBatesNumber)
        {
            ParseBates(CompositeBatesNumber.Trim());
        }
        
        public BatesNumber(string Prefix, int NumericValue, int NumberOfDigits)
        {
            if (NumericValue < 0 || NumberOfDigits <= 0)
                throw new Exception("Invalid Bates Number");
            
            _prefix = Prefix;
            _numericValue = NumericValue;
            _numberOfDigits = NumberOfDigits;
        }

        public override string ToString()
        {
            // PadLeft never truncates, so a value that outgrows the width prints wider: 9999 with
            // 4 digits, once incremented, prints as 10000.
            return _prefix + _numericValue.ToString().PadLeft(_numberOfDigits, '0');
        }

        public bool Equals(BatesNumber BatesNoToCompare)
        {
            // All three parts must match, so ABC123 and ABC0123 are unequal even though their
            // values agree.
            return (BatesNoToCompare.Prefix == _prefix) && (BatesNoToCompare.NumericValue == _numericValue) && (BatesNoToCompare.NumberOfDigits == _numberOfDigits);
        }

        public void IncrementBates()
        {
            _numericValue++;
        }

        private void ParseBates(string CompositeBatesNumber)
        {
            int nonNumberIndex = CompositeBatesNumber.Length;
            int i;
            int digit;

            if (String.IsNullOrEmpty(CompositeBatesNumber))
                throw new Exception("Invalid Bates Number");

            // Find the position where the numeric tail starts
            for(i = 0; i < CompositeBatesNumber.Length; i++)
            {
                // Walks from the last character backwards, and i counts the trailing digits seen
                // so far; ABC00123 stops at i = 5 on the C.
                if (!int.TryParse(CompositeBatesNumber.Substring(CompositeBatesNumber.Length - i - 1, 1), out digit))
                {
                    nonNumberIndex = i;
                    break;
                }
            }

            if (nonNumberIndex > 0)
            {
                
                _numberOfDigits = nonNumberIndex;
                _prefix = CompositeBatesNumber.Substring(0, CompositeBatesNumber.Length - nonNumberIndex);

                int.TryParse(CompositeBatesNumber.Substring(CompositeBatesNumber.Length - nonNumberIndex), out _numericValue);
            }
            else
            {
                // Text with no trailing digit is not a page number.
                throw new Exception("Invalid Bates Number");
            }
        } // function ParseBates ends here
    } // class BatesNumber ends here
}
