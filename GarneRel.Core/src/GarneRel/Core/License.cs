using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;

namespace GarneRel.Core
{
	public class License
	{
		public enum ProductID : int
		{
			configmgr_portal = 6
		}
		public enum LicenseType : int
		{
			Trial = 19,
			Full = 26
		}

		public class Creation
		{
			private static StringBuilder sb;

			/// <summary>
			/// Positions are zero-based indices into the 29-character key, while the Char [n]
			/// comments count from one, so p1 = 14 is Char [15]. The 25 values cover every digit
			/// position exactly once and skip the dashes at 5, 11, 17 and 23. Validation repeats
			/// this table, and the two must stay identical.
			/// </summary>
			private static int t2 = 0;
			private static int u1 = 1;
			private static int v2 = 2;
			private static int p2 = 3;
			private static int k5 = 4;
			private static int o3 = 6;
			private static int c1 = 7;
			private static int u3 = 8;
			private static int v3 = 9;
			private static int t3 = 10;
			private static int u4 = 12;
			private static int k3 = 13;
			private static int p1 = 14;
			private static int v4 = 15;
			private static int k6 = 16;
			private static int u2 = 18;
			private static int k1 = 19;
			private static int k7 = 20;
			private static int v1 = 21;
			private static int o2 = 22;
			private static int k2 = 24;
			private static int o1 = 25;
			private static int t1 = 26;
			private static int k4 = 27;
			private static int o4 = 28;

			/// <summary>
			/// Builds the key in the shared static builder, so one call must finish before the next
			/// starts. Index 3 receives a random digit above the product digit at index 14, which
			/// Validate checks. For product 6, index 3 holds a digit from 7 to F.
			/// </summary>
			public static string Create(ProductID productType, DateTime validFrom, DateTime validTo, LicenseType LicenseType, int clientCount)
			{
				// Format of the licensekey: 12345-12345-12345-12345-12345
				sb = new StringBuilder("00000-00000-00000-00000-00000");

				// Char [15]: product id validation char
				UpdateLicense(p1, ((int)productType).ToString("X")[0]);

				// Char [4]: VALIDATION CHECK 1/3
				UpdateLicense(p2, RandomHex(GenerateInt(GenerateHexChar(p1)) + 1));

				// Day count from 01/01/2011 to creation date
				int daysFrom = (validFrom - new DateTime(2011, 1, 1)).Days;
				// Index 28 marks how many hex digits hold the day count. For example, 300 days is
				// "12C", giving 'D' at 28 and '1', '2', 'C' at 25, 22 and 6. The marker is then
				// copied to index 7, so it must be written first.
				if (daysFrom <= 16) {
					// Chars [29, 26, 23, 7]: license creation date
					UpdateLicense(o4, "B"); // Char [29]:
					UpdateLicense(o1, daysFrom.ToString("X")); // Char [26]: day count
					UpdateLicense(o2, RandomHex()); // Char [23]
					UpdateLicense(o3, RandomHex()); // Char [7]
				} else if (daysFrom <= 255) {
					UpdateLicense(o4, "4"); // Char [29]
					UpdateLicense(o1, daysFrom.ToString("X")[0]); // Char [26]: day count
					UpdateLicense(o2, daysFrom.ToString("X")[1]); // Char [23]
					UpdateLicense(o3, RandomHex()); // Char [7]
				} else if (daysFrom <= 4096) {
					UpdateLicense(o4, "D"); // Char [29]
					UpdateLicense(o1, daysFrom.ToString("X")[0]); // Char [26]: day count
					UpdateLicense(o2, daysFrom.ToString("X")[1]); // Char [23]
					UpdateLicense(o3, daysFrom.ToString("X")[2]); // Char [7]
				} else {
					// Start dates more than 4096 days after the epoch are rejected.
					throw new Exception("Cannot create license with a start date greater than 11 years from 2011.");
				}

				// Char [8]: VALIDATION CHECK 2/3
				UpdateLicense(c1, GenerateHexChar(o4));

				// Day count from creation to expiration
				int validRange = (validTo - validFrom).Days;

				// Index 12 marks the digit count of the validity range. For example, 365 days is
				// "16D", giving '7' at 12 and '1', '6', 'D' at 1, 18 and 8.
				if (validRange <= 16) {
					// Chars [13, 2, 19, 9]: license validity range
					UpdateLicense(u4, "B"); // Char [13]
					UpdateLicense(u1, validRange.ToString("X")); //Char [2]
					UpdateLicense(u2, RandomHex()); // Char [19]
					UpdateLicense(u3, RandomHex()); // Char [9]
				} else if (validRange <= 255) {
					UpdateLicense(u4, "E"); // Char [13]
					UpdateLicense(u1, validRange.ToString("X")[0]); //Char [2]
					UpdateLicense(u2, validRange.ToString("X")[1]); // Char [19]
					UpdateLicense(u3, RandomHex()); // Char [9]
				} else if (validRange <= 4096) {
					UpdateLicense(u4, "7"); // Char [13]
					UpdateLicense(u1, validRange.ToString("X")[0]); //Char [2]
					UpdateLicense(u2, validRange.ToString("X")[1]); // Char [19]
					UpdateLicense(u3, validRange.ToString("X")[2]); // Char [9]
				} else {
					throw new Exception("The maximum period for a license is 11 years");
				}

				int test1;
				int test2;
				int test3;
				// The three digits at 26, 0 and 10 must sum to the LicenseType value, 26 for Full
				// and 19 for Trial, which IsTrial reads back.
				if (LicenseType == LicenseType.Full) {
					// Chars [27, 1, 11]: random values whose sum marks a FULL license
					do {
						do {
							test1 = GenerateInt(RandomHex(1));
							test2 = GenerateInt(RandomHex());
						} while (test1 + test2 > 26 || test1 + test2 < 10);

						// The inner loop bounds the first two digits so the remainder is never
						// negative. The outer loop keeps the remainder at 15 or less, so it fits
						// one hex digit.
						test3 = 26 - (test1 + test2);
					} while (test3 > 15);
				} else {
					// Chars [27, 1, 11]: random values whose sum marks a Trial license
					do {
						do {
							test1 = GenerateInt(RandomHex(1));
							test2 = GenerateInt(RandomHex());
						} while (test1 + test2 > 19 || test1 + test2 < 3);

						test3 = 19 - (test1 + test2);
					} while (test3 > 15);
				}

				UpdateLicense(t1, test1.ToString("X")); // Char [27]
				UpdateLicense(t2, test2.ToString("X")); // Char [1]
				UpdateLicense(t3, test3.ToString("X")); // Char [11]

				// Knox chars [20, 25, 14, 28, 5]: number of clients that are licensed to use Portal
				var maxClients = clientCount.ToString("X");
				// The client count is written as hex digits into 19, 24, 13, 27 and 4 in that
				// order, and unused positions get random digits. For example, 100 clients is "64",
				// so '6' goes to 19 and '4' to 24.
				var maxClientPairs = new Dictionary<int, char>();

				// Knox_01
				if (maxClients.Length >= 1) {
					maxClientPairs.Add(k1, maxClients.Substring(0, 1)[0]); // Char [20]
				} else {
					maxClientPairs.Add(k1, RandomHex());
				}

				// Knox_02
				if (maxClients.Length >= 2) {
					maxClientPairs.Add(k2, maxClients.Substring(1, 1)[0]); // Char [25]
				} else {
					maxClientPairs.Add(k2, RandomHex());
				}
				// Knox_03
				if (maxClients.Length >= 3) {
					maxClientPairs.Add(k3, maxClients.Substring(2, 1)[0]); // Char [14]
				} else {
					maxClientPairs.Add(k3, RandomHex());
				}

				// Knox_04
				if (maxClients.Length >= 4) {
					maxClientPairs.Add(k4, maxClients.Substring(3, 1)[0]); // Char [28]
				} else {
					maxClientPairs.Add(k4, RandomHex());
				}

				// Knox_05
				if (maxClients.Length >= 5) {
					maxClientPairs.Add(k5, maxClients.Substring(4, 1)[0]); // Char [5]
				} else {
					maxClientPairs.Add(k5, RandomHex());
				}

				UpdateLicense(maxClientPairs);

				// Calculate the cross sum
				int clientCrossSum = 0;

				// Digits A to F add their decimal digits (C = 12 gives 3), and the running sum is
				// folded once it reaches 10. For "64": 6 + 4 = 10, which folds to 1.
				for (var i = 0; i < maxClients.Length; i++) {
					int charNum;
					int tmpNum = GenerateInt(maxClients.Substring(i, 1)[0]);
					// Cross sum of the first 5 hex chars
					if (tmpNum >= 10) {
						charNum = Convert.ToInt32(tmpNum.ToString().Substring(0, 1)) +
								 Convert.ToInt32(tmpNum.ToString().Substring(1, 1));
					} else {
						charNum = tmpNum;
					}

					clientCrossSum += charNum;

					// Reduce the cross sum to 9 or less
					if (clientCrossSum >= 10) {
						clientCrossSum = Convert.ToInt32(clientCrossSum.ToString().Substring(0, 1)) +
										 Convert.ToInt32(clientCrossSum.ToString().Substring(1, 1));
					}
				}

				// Char [17]: saving cross sum of licensed clients
				UpdateLicense(k6, clientCrossSum.ToString());

				// Char [21]: number of hex characters used to actually express the number of licensed clients
				UpdateLicense(k7, maxClients.Length.ToString());

				// Chars [22, 3, 10]: two HEX chars whose product is below 16 for additional validation
				int c;
				int d;
				// Keeping the product below 16 lets it fit the single hex digit at index 9.
				do {
					c = GenerateInt(RandomHex());
					d = GenerateInt(RandomHex());
				} while (!((c * d) < 16));

					int e = c * d;

				// Char [16]: tripping 5 chars
				int f = Validation.Trip(e.ToString("X")[0], 5);

				UpdateLicense(v1, c.ToString("X")); // Char [22]
				UpdateLicense(v2, d.ToString("X")); // Char [3]
				UpdateLicense(v3, e.ToString("X")); // Char [10]
				UpdateLicense(v4, f.ToString("X")); // Char [16]

				// RandomHex writes lowercase digits, so the result is uppercased before it is
				// returned.
				return sb.ToString().ToUpper();
			}

			/// <summary>
			/// Replaces one character in place, so the key length stays 29.
			/// </summary>
			private static void UpdateLicense(int charIndex, char newChar)
			{
				sb.Remove(charIndex, 1);
				sb.Insert(charIndex, newChar);
			}

			/// <summary>
			/// Only the first character of the string is written.
			/// </summary>
			private static void UpdateLicense(int charIndex, string newCharString)
			{
				var newChar = newCharString[0];
				UpdateLicense(charIndex, newChar);
			}

			private static void UpdateLicense(IDictionary<int, char> licensePair)
			{
				foreach (var pair in licensePair) {
					UpdateLicense(pair.Key, pair.Value);
				}
			}

			private static char RandomHex()
			{
				Random r = new Random();
				return (r.Next(16).ToString("x")[0]);
			}

			/// <summary>
			/// Returns a digit from minimumValue to 15.
			/// </summary>
			private static char RandomHex(int minimumValue)
			{
				Random r = new Random();
				return (r.Next(minimumValue, 16).ToString("x")[0]);
			}

			private static char GenerateHexChar(int position)
			{
				char c = '\0';
				try {
					c = sb.ToString().Substring(position, 1)[0];
					return c;
				} catch (Exception ex) {
					throw;
				}
			}

			private static int GenerateInt(char character)
			{
				try {
					return int.Parse(character.ToString(), System.Globalization.NumberStyles.HexNumber);
				} catch (Exception ex) {
					throw;
				}
			}

		}

		/// <summary>
		/// Decodes the fields that Creation encodes, using the same index table.
		/// </summary>
		public class Validation
		{
			private static int t2 = 0;
			private static int u1 = 1;
			private static int v2 = 2;
			private static int p2 = 3;
			private static int k5 = 4;
			private static int o3 = 6;
			private static int c1 = 7;
			private static int u3 = 8;
			private static int v3 = 9;
			private static int t3 = 10;
			private static int u4 = 12;
			private static int k3 = 13;
			private static int p1 = 14;
			private static int v4 = 15;
			private static int k6 = 16;
			private static int u2 = 18;
			private static int k1 = 19;
			private static int k7 = 20;
			private static int v1 = 21;
			private static int o2 = 22;
			private static int k2 = 24;
			private static int o1 = 25;
			private static int t1 = 26;
			private static int k4 = 27;
			private static int o4 = 28;

			/// <summary>
			/// GenerateHexChar reads whichever key was stored last, so every public method stores
			/// its key before decoding. This shared state means calls must not overlap.
			/// </summary>
			private static string _portalLicense;

			///// <summary> /// Checks if the license key format is valid /// </summary> /// <param name="portalLicense">the full license key</param> /// <returns></returns> /// <remarks></remarks>
			public static bool ValidateFormat(string portalLicense)
			{
				// A null key makes Regex.IsMatch throw ArgumentNullException.
				var strRegEx = @"^[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}$";
				var regEx = new Regex(strRegEx);
				return regEx.IsMatch(portalLicense);
			}

			///// <summary> /// Validates the license /// </summary> /// <param name="portalLicense">The full license key</param> /// <param name="failIfNotActivated">If license is valid but system date is earlier than installation and/or license creation date an exception is thrown</param> /// <returns>True if valid, returns an exception with error if not</returns> /// <remarks></remarks>
			public static bool Validate(string portalLicense, bool failIfNotActivated)
			{
				// Indicated a trial license not set yet
				if (portalLicense == "00000-00000-00000-00000-00000") {
					return true;
				} else {
					_portalLicense = portalLicense;
					int KeyLength = 29;
					try {
						// The regex also enforces the length; this check only gives a clearer
						// message.
						if (portalLicense.Length != KeyLength)
							throw new Exception("The length of the license key does not match the expected length");

						string strRegEx = @"^[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}-[A-Fa-f0-9]{5}$";
						Regex regEx = new Regex(strRegEx);
						if (!regEx.IsMatch(portalLicense))
							throw new Exception("The hex format of the licensekey is invalid");

						// Validate that the license was not tampered by comparing two check numbers
						// 1.) Char [8] must equal Char [29]
						if (GenerateHexChar(c1) != GenerateHexChar(o4))
							throw new Exception("Code validation failed");

						// 2.) Char [22] times Char [3] compared with Char [10], and Char [16] compared with the tripping calculation
						if ((GenerateInt(GenerateHexChar(v1)) * GenerateInt(GenerateHexChar(v2)) == GenerateInt(GenerateHexChar(v3))) &&
							(Trip(GenerateHexChar(v3), 5) == GenerateHexChar(v4)))
							throw new Exception("Code verification failed");

						// CreationDate and ExpirationDate throw when the marker at 28 or 12 is not
						// one of their known values.
						DateTime creationDate = CreationDate(portalLicense);
						DateTime todaysDte = DateTime.Today;

						// Fail if the license creation date lies in the future
						if (creationDate > todaysDte) {
							if (failIfNotActivated) throw new Exception("License is not yet activated");
						}

						DateTime expirationDate = ExpirationDate(portalLicense);
						// An expired Full license still passes; only a Trial license is rejected.
						if (expirationDate < DateTime.Today) {
							// only an expired trial license is rejected
							if (IsTrial(portalLicense))
								throw new Exception("License has expired");
						}

						// Fail if Char [4] is not greater than the product id Char [15]
						if (GenerateHexChar(p2) <= GenerateHexChar(p1))
							throw new Exception("Invalid Product ID");

						// Validate the cross sum of the licensed client count
						LicenseAmount(portalLicense);

						// If we came that far, the license is accepted
						return true;
					} catch (Exception ex) {
						throw;
					}
				}
			}

			///// <summary> /// Validates the license /// </summary> /// <param name="portalLicense">the full license key</param> /// <returns>True if valid, returns an exception with error if not</returns> /// <remarks>Set this overload to false to not fail if the license is not yet activated, but validate the rest</remarks>
			public static bool Validate(string portalLicense)
			{
				return Validate(portalLicense, false);
			}

			///// <summary> /// Checks whether a license is activated /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>True if valid, false if not</returns> /// <remarks></remarks>
			public static bool IsActivated(string portalLicense)
			{
				DateTime creationDate = CreationDate(portalLicense);
				DateTime todaysDate = DateTime.Today;

				if (creationDate > todaysDate)
					return false;
				else
					return true;
			}

			///// <summary> /// Checks whether a license is a advanced license /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>True if valid, false if not</returns> /// <remarks></remarks>
			public static bool IsAdvanced(string portalLicense)
			{
				// True only when the digit at index 14 is 7. The only ProductID that Create can
				// write there is 6.
				return (int.Parse(portalLicense.Substring(p1, 1), System.Globalization.NumberStyles.HexNumber) == 7) ? true : false;
			}

			///// <summary> /// Checks whether a license is trial /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>True if valid, false if not</returns> /// <remarks></remarks>
			public static bool IsTrial(string portalLicense)
			{
				try {
					_portalLicense = portalLicense;

					// Trial license if sum is 19
					switch (GenerateInt(GenerateHexChar(t1)) + GenerateInt(GenerateHexChar(t2)) + GenerateInt(GenerateHexChar(t3))) {
						// Sums other than 19 and 26 also count as non-trial.
						case (int)LicenseType.Trial:
							return true;
						case (int)LicenseType.Full:
							return false;
						default:
							return false;
					}
				} catch (Exception ex) {
					throw;
				}
			}

			///// <summary> /// Gets the creation date that is embedded in the license /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>String</returns> /// <remarks></remarks>
			public static DateTime CreationDate(string portalLicense)
			{
				try {
					_portalLicense = portalLicense;
					int _days = 0;

					// The marker picks how many digits to join. 'D' with '1', '2', 'C' gives 0x12C
					// = 300 days.
					switch (GenerateHexChar(o4).ToString()) {
						case "D":
							// three hex character code used
							_days = GenerateInt(GenerateHexChar(o1).ToString() + GenerateHexChar(o2).ToString() + GenerateHexChar(o3).ToString());
							break;
						case "4":
							// Two hex character code used
							_days = GenerateInt(GenerateHexChar(o1).ToString() + GenerateHexChar(o2).ToString());
							break;
						case "B":
							// One hex character code used
							_days = GenerateInt(GenerateHexChar(o1));
							break;
						default:
							throw new Exception("Invalid license creation date.");
					}

					// The day count is an offset from the same epoch that Create subtracts.
					DateTime _creationDate = new DateTime(2011, 1, 1).AddDays(_days);
					return _creationDate;
				} catch (Exception ex) {
					throw;
				}
			}

			///// <summary> /// Gets the expiration date that is embedded in the license /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>String</returns> /// <remarks></remarks>
			public static DateTime ExpirationDate(string portalLicense)
			{
				try {
					_portalLicense = portalLicense;
					DateTime _creationDate = CreationDate(portalLicense);
					// This value is always replaced, or the default case throws.
					int _days = int.MaxValue;

					switch (GenerateHexChar(u4).ToString()) {
						case "7":
							// three hex character code used
							_days = GenerateInt(GenerateHexChar(u1).ToString() + GenerateHexChar(u2).ToString() + GenerateHexChar(u3).ToString());
							break;
						case "E":
							// Two hex character code used
							_days = GenerateInt(GenerateHexChar(u1).ToString() + GenerateHexChar(u2).ToString());
							break;
						case "B":
							// One hex character code used
							_days = GenerateInt(GenerateHexChar(u1));
							break;
						default:
							throw new Exception("Invalid number of SS/Trial days.");
					}

					DateTime _expirationDate = _creationDate.AddDays(_days);
					return _expirationDate;
				} catch (Exception ex) {
					throw;
				}
			}

			///// <summary> /// Checks whether the activation date for the license is the same as the portal installation date in the database /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>boolean</returns> /// <remarks></remarks>
			public static bool IsActivationDateEqualDatabaseInstallDate(string portalLicense)
			{
				_portalLicense = portalLicense;
				DateTime _creationDate = CreationDate(portalLicense);
				int _days = int.MaxValue;

				switch (GenerateHexChar(u4).ToString()) {
					case "7":
						// three hex character code used
						_days = GenerateInt(GenerateHexChar(u1).ToString() + GenerateHexChar(u2).ToString() + GenerateHexChar(u3).ToString());
						break;
					case "E":
						// Two hex character code used
						_days = GenerateInt(GenerateHexChar(u1).ToString() + GenerateHexChar(u2).ToString());
						break;
					case "B":
						// One hex character code used
						_days = GenerateInt(GenerateHexChar(u1));
						break;
					default:
						throw new Exception("Invalid number of SS/Trial days.");
				}

				var portalDbInstallDate = Query.GetInstallDate();

				// Only the date parts are compared, so the time of day is ignored.
				if (portalDbInstallDate.Date.Equals(_creationDate.Date)) {
					return true;
				} else {
					return false;
				}
			}

			///// <summary> /// Gets the number of client systems that are licensed to use this portal installation /// </summary> /// <param name="portalLicense">The full license key</param> /// <returns>Integer</returns> /// <remarks></remarks>
			public static int LicenseAmount(string portalLicense)
			{
				try {
					_portalLicense = portalLicense;
					// The digit at 20 gives how many hex digits hold the count. A value outside 1
					// to 5 leaves _clientsHex empty, and parsing it below throws FormatException.
					int _chars = GenerateInt(GenerateHexChar(k7));
					string _clientsHex = string.Empty;

					// Define the key chars with the license amount
					switch (_chars) {
						case 1:
							_clientsHex = GenerateHexChar(k1).ToString();
							break;
						case 2:
							_clientsHex = GenerateHexChar(k1).ToString() + GenerateHexChar(k2).ToString();
							break;
						case 3:
							_clientsHex = GenerateHexChar(k1).ToString() + GenerateHexChar(k2).ToString() + GenerateHexChar(k3).ToString();
							break;
						case 4:
							_clientsHex = GenerateHexChar(k1).ToString() + GenerateHexChar(k2).ToString() + GenerateHexChar(k3).ToString() + GenerateHexChar(k4).ToString();
							break;
						case 5:
							_clientsHex = GenerateHexChar(k1).ToString() + GenerateHexChar(k2).ToString() + GenerateHexChar(k3).ToString() + GenerateHexChar(k4).ToString() + GenerateHexChar(k5).ToString();
							break;
					}

					// Calculate the cross sum and validate the amount of chars used to define the max license amount
					int _crosssumLicense = 0;
					for (int i = 0; i < _clientsHex.Length; i++) {
						int _charNum;
						int _tmpNum = GenerateInt(_clientsHex.Substring(i, 1)[0]);
						// Cross sum of the first 5 hex chars
						if (_tmpNum >= 10) {
							_charNum = Convert.ToInt32(_tmpNum.ToString().Substring(0, 1)) + Convert.ToInt32(_tmpNum.ToString().Substring(1, 1));
						} else {
							_charNum = _tmpNum;
						}

						_crosssumLicense += _charNum;

						// Reduce the cross sum to 9 or less
						if (_crosssumLicense >= 10) {
							_crosssumLicense = Convert.ToInt32(_crosssumLicense.ToString().Substring(0, 1)) + Convert.ToInt32(_crosssumLicense.ToString().Substring(1, 1));
						}
					}

					// Create stores the folded sum as a decimal digit from 0 to 9, which reads
					// back unchanged as hex.
					if (_crosssumLicense != GenerateInt(GenerateHexChar(k6)))
						throw new Exception("Cross sum is invalid");

					// For example, "64" returns 100.
					return int.Parse(_clientsHex.ToString(), System.Globalization.NumberStyles.HexNumber);
				} catch (Exception ex) {
					throw;
				}
			}

			internal static char GenerateHexChar(int position)
			{
				char c = '\0';
				try {
					c = _portalLicense.Substring(position, 1)[0];
					return c;
				} catch (Exception ex) {
					throw;
				}
			}

			internal static int GenerateInt(char character)
			{
				try {
					return int.Parse(character.ToString(), System.Globalization.NumberStyles.HexNumber);
				} catch (Exception ex) {
					throw;
				}
			}

			internal static int GenerateInt(string characters)
			{
				try {
					return int.Parse(characters, System.Globalization.NumberStyles.HexNumber);
				} catch (Exception ex) {
					throw;
				}
			}

			/// <summary>
			/// Returns (value + tripCount) mod 16 as a lowercase hex digit. The loop runs tripCount
			/// + 1 times starting from value - 1. For example, 'C' with 5 gives 17 mod 16 = 1, so
			/// '1'.
			/// </summary>
			internal static char Trip(char hexChar, int tripCount)
			{
				int x = 0;
				int start = int.Parse(hexChar.ToString(), System.Globalization.NumberStyles.HexNumber);
				int z = start - 1;

				for (x = start; x <= start + tripCount; x++) {
					z += 1;
					if (z == 16)
						z = 0;
				}

				return z.ToString("x")[0];
			}
		}

		public class DataBase
		{
			public string Read()
			{
				try {
					SqlConnection dbLicenseConnection = new SqlConnection(Settings.Portal_DBConnString);
					string sqlStatementLicense = "SELECT LicenseKey FROM LICENSE WITH (NOLOCK) WHERE IsCurrent=1";
					SqlDataAdapter getLicense = new SqlDataAdapter(sqlStatementLicense, dbLicenseConnection);
					DataTable licenseRow = new DataTable();

					getLicense.Fill(licenseRow);

					// Returns an empty string unless exactly one row is current, so both no
					// license and several current rows read as none.
					if (licenseRow.Rows.Count == 1)
						return (string)licenseRow.Rows[0]["LicenseKey"];

					return "";
				} catch (SqlException ex) {
					throw new Exception("Failed to execute query. Error: " + ex.Message);
				} catch (Exception ex) {
					throw new Exception("Failed to execute query. Error: " + ex.Message);
				}
			}

			public void Write(string portalLicenseKey)
			{
				// If license is invalid throw an exception explaining what is wrong
				if (License.Validation.Validate(portalLicenseKey)) {
					SqlConnection dbLicenseConnection = new SqlConnection(Settings.Portal_DBConnString);
					string currentPortalLicense = this.Read();

					// The old row is cleared before the insert so that only one row is current,
					// which Read requires.
					if (currentPortalLicense != string.Empty) {
						Logging.AddNew(LogType.System, "**************** Update License ****************");

						// Set current license to not be the current license anymore
						string sqlStatementUpdateLicense = "UPDATE LICENSE SET IsCurrent=0 WHERE IsCurrent=1";
						SqlCommand insertUpdateLicense = new SqlCommand(sqlStatementUpdateLicense, dbLicenseConnection);
						insertUpdateLicense.Connection.Open();
						insertUpdateLicense.ExecuteNonQuery();
						insertUpdateLicense.Connection.Close();
					}

					Logging.AddNew(LogType.System, "**************** Save License ****************");

					// Save new license
					string sqlStatementSaveLicense = "INSERT INTO LICENSE (LicenseKey, IsCurrent) VALUES(@LicenseKey, 1)";
					SqlCommand insertSaveLicense = new SqlCommand(sqlStatementSaveLicense, dbLicenseConnection);
					insertSaveLicense.Parameters.AddWithValue("@LicenseKey", portalLicenseKey);
					insertSaveLicense.Connection.Open();
					insertSaveLicense.ExecuteNonQuery();
					insertSaveLicense.Connection.Close();
				}
			}
		}
	}
}
