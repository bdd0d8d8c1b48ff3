/*
 * Produces computer names from a template by replacing tokens such as (n:4) with a zero-padded
 * number taken from a number series. GetComputerName and IsFirstComputerNameExistByTemplate load
 * the template and its series and set the shared fields. They then run Regex.Replace with
 * RegexReplaceEvaluator, which reads _currentComputerNumber through ComputerNumber. When MDT is
 * enabled, a name already known there makes UpdateComputerSequence advance the number and save it
 * back into the series before another try. UpdateComputerSequence needs numberserie to have been
 * loaded by one of those two methods first.
 */
using System;
using System.Text.RegularExpressions;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    public class NameGenerator
    {
        #region Fields
        /// <summary>
        /// Shared state: set by the two public lookup methods and read by the evaluator and
        /// UpdateComputerSequence, so concurrent calls on one instance would mix these values.
        /// </summary>
        private OSDNumberSerie numberserie = null;
        private int _currentComputerNumber = 0;
        private bool _updateLatestNumber = false;
        #endregion
        #region Constructors
        public NameGenerator()
        {

        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns "" when the template, its series or a ':' in it is missing, null when every
        /// number up to EndNumber is taken, and otherwise the first free name starting at
        /// StartNumber.
        /// </summary>
        public string GetComputerName(int templateID, bool updateLatestNumber)
        {
            OSDTemplateItem templateItem = OSDTemplate.GetItem(templateID);
            if (templateItem == null)
                return "";

            if (!templateItem.NamingTemplate.Contains(":"))
                return "";


            numberserie = OSDNumberSeries.GetItem(templateItem.NumberSerieID);
            if (numberserie == null)
                return "";


            _currentComputerNumber = numberserie.StartNumber;
            _updateLatestNumber = updateLatestNumber;
            string retVal = "";
            // Matches tokens such as (n:4): group 1 is the variable name, group 2 the digit count.
            string pattern = @"\(([\w]+)\:([\d]+)\)";
            string input = templateItem.NamingTemplate;

            if (input == "")
                return "";

            // Without MDT the loop runs once; with MDT each taken name consumes a number and the
            // name is rebuilt.
            do
            {
                // If all the serienumbers are taken there is no longer anything we can do
                if (_currentComputerNumber > numberserie.EndNumber)
                {
                    return null;
                }

                MatchEvaluator me = new MatchEvaluator(RegexReplaceEvaluator);
                retVal = Regex.Replace(input, pattern, me, RegexOptions.IgnoreCase);

                // Check computer account for Duplicates...

                if (Settings.MDT_Enabled)
                {
                    if (MDT.Query.GetComputerIDByName(retVal) > 0)
                    {
                        // Saving here means numbers found taken are skipped permanently, even when
                        // updateLatestNumber is false.
                        UpdateComputerSequence();
                        retVal = "";
                    }
                }

            } while (retVal == "");
            
            // Advances past the returned name, so StartNumber then holds the next number to try.
            if (_updateLatestNumber)
                UpdateComputerSequence();

            return retVal;
        }

        /// <summary>
        /// Builds only the name for StartNumber and reports whether MDT already has it; always
        /// false when MDT is disabled. The series is read but not changed.
        /// </summary>
        public bool IsFirstComputerNameExistByTemplate(int templateID)
        {
            OSDTemplateItem templateItem = OSDTemplate.GetItem(templateID);
            if (templateItem == null)
                return false;

            if (!templateItem.NamingTemplate.Contains(":"))
                return false;


            numberserie = OSDNumberSeries.GetItem(templateItem.NumberSerieID);
            if (numberserie == null)
                return false;


            _currentComputerNumber = numberserie.StartNumber;
            _updateLatestNumber = false;
            string retVal = "";
            string pattern = @"\(([\w]+)\:([\d]+)\)";
            string input = templateItem.NamingTemplate;

            if (input == "")
                return false;

                MatchEvaluator me = new MatchEvaluator(RegexReplaceEvaluator);
                retVal = Regex.Replace(input, pattern, me, RegexOptions.IgnoreCase);

                // Check computer account for Duplicates...

                if (Settings.MDT_Enabled)
                {
                    if (MDT.Query.GetComputerIDByName(retVal) > 0)
                    {
                        return true;
                    }
                }

                return false;

        }

        /// <summary>
        /// Only the variable n is known, in any case; other variables and failed matches are
        /// replaced by an empty string.
        /// </summary>
        private string RegexReplaceEvaluator(Match m)
        {
            string retVal = "";
            if (m.Success)
            {
                string variable = m.Groups[1].ToString();
                int length = 0;
                int.TryParse(m.Groups[2].ToString(), out length);

                switch (variable.ToLower())
                {
                    case "n":
                        retVal = ComputerNumber(length);
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Pads with ten zeros, then keeps the last length characters: 42 with length 4 gives
        /// "000000000042" and then "0042"; 12345 with length 4 gives "2345"; a length above the
        /// padded length throws ArgumentOutOfRangeException.
        /// </summary>
        private string ComputerNumber(int length)
        {
            string retVal = "";
            retVal = "0000000000" + _currentComputerNumber.ToString();
            return retVal.Substring(retVal.Length - length, length);
        }

        public void UpdateComputerSequence()
        {
            _currentComputerNumber++;
            numberserie.StartNumber = _currentComputerNumber;
            numberserie.Save();
        }
        #endregion
    }
}
