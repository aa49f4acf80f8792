/*
 * Tracks a day-limited trial in a per-user registry value that holds a hex day count and a
 * day/month/year stamp, stored as UTF-16 bytes. Initialize writes the starting count only when no
 * value exists yet, while ValidateLicense reads it, deducts the whole days elapsed since the
 * stamp, rewrites the count with today's date, and reports whether any days remain.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace ObroVik.Installer
{
	internal class EvaluationChecker
	{
        public static void Initialize(int days)
		{
			using (RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Add-in Express\ADX Converter 1 Trial\"))
			{
				// An existing value is left untouched, so calling this again does not restart the
				// trial.
				if ((settingsKey != null) && (settingsKey.GetValue("ProductID", null) == null))
				{
					// With days 30 this yields "0x1E;" followed by today's date as day/month/year
					// without zero padding.
					string productID = string.Format("0x{0:X};", days) + DateTime.Now.Day.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Year.ToString();
					settingsKey.SetValue("ProductID", Encoding.Unicode.GetBytes(productID));
				}
			}
		}

        public static bool ValidateLicense()
        {
            using (RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Add-in Express\ADX Converter 1 Trial\", true))
            {
			    if (settingsKey != null)
			    {
				    object storedValue = settingsKey.GetValue("ProductID", null);
				    if (storedValue is byte[])
				    {
                        try
                        {
                            string productID = Encoding.Unicode.GetString((byte[])storedValue);
                            string[] parts = productID.Split(';');
                            if (parts.Length == 2)
                            {
                                // Strips the prefix and parses hex, so "0x1E" gives 30.
                                int daysLeft = Int32.Parse(parts[0].Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber);
                                if (daysLeft > 0)
                                {
                                    parts = parts[1].Split('/');
                                    if (parts.Length == 3)
                                    {
                                        // The date is built at midnight, so the elapsed time
                                        // counts calendar days since the stamp.
                                        DateTime lastCheck = new DateTime(Int32.Parse(parts[2]), Int32.Parse(parts[1]), Int32.Parse(parts[0]));
                                        if (lastCheck <= DateTime.Now)
                                        {
                                            TimeSpan elapsed = DateTime.Now - lastCheck;
                                            // On the stamp's own day the stored value is left
                                            // unchanged.
                                            if (elapsed.Days == 0)
                                                return true;

                                            // For example, 30 days left with a stamp 3 days old
                                            // stores 27 with today's date.
                                            daysLeft -= elapsed.Days;
                                            if (daysLeft < 0)
                                                daysLeft = 0;

                                            productID = string.Format("0x{0:X};", daysLeft) + DateTime.Now.Day.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Year.ToString();
                                            settingsKey.SetValue("ProductID", Encoding.Unicode.GetBytes(productID));
                                            if (daysLeft > 0)
                                                return true;
                                        }
                                    }
                                }
                            }
                        } catch (Exception) {}
				    }
                }
            }
            // A missing key, a non-byte value, a malformed string, a future stamp or an exhausted
            // count all end here as false, including exceptions swallowed above.
            return false;
        }
    }
}
