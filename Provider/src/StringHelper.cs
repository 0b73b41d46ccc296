/*
 * Joins the given address parts with ", ", dropping null or empty ones, so ("12", null, "Main St")
 * gives "12, Main St".
 */
using System.Collections.Generic;

namespace Provider
{
    public class StringHelper
    {
        public static string GetAddress(params string[] addressComponents)
        {
            List<string> components = new List<string>();

            foreach (var addressComponent in addressComponents)
            {
                if (!string.IsNullOrEmpty(addressComponent))
                    components.Add(addressComponent);
            }

            return string.Join(", ", components);
        }
    }
}
