/*
 * Holds the fixed choices of the request-information form and converts between dropdown indices
 * and stored values. A country index gives its two-letter code, and a code gives its index. A
 * profession index gives its name, and a name gives its index. The country dropdown is filled from
 * GetCountriesNameList in table order, so an index names the same row both ways.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The fixed choices of the request-information form: professions, and countries with their ISO codes.
/// Indices are the dropdowns' values.
/// </summary>
public static class StaticListHelper
{
    /// <summary>
    /// Positions are the stored dropdown values, so inserting or reordering entries shifts the
    /// meaning of saved indices.
    /// </summary>
    public static readonly string[] ProfessionList =
    {
        "Homeowner", "Architect", "Interior Designer", "Builder", "Contractor", "Installer",
        "Retailer", "Distributor", "Developer", "Student", "Other"
    };

    // ISO 3166-1 alpha-2 code and name, sorted by name
    private static readonly string[,] Countries =
    {
        { "AR", "Argentina" }, { "AU", "Australia" }, { "AT", "Austria" }, { "BE", "Belgium" },
        { "BR", "Brazil" }, { "BG", "Bulgaria" }, { "CA", "Canada" }, { "CL", "Chile" },
        { "CN", "China" }, { "CO", "Colombia" }, { "HR", "Croatia" }, { "CY", "Cyprus" },
        { "CZ", "Czech Republic" }, { "DK", "Denmark" }, { "EG", "Egypt" }, { "EE", "Estonia" },
        { "FI", "Finland" }, { "FR", "France" }, { "DE", "Germany" }, { "GR", "Greece" },
        { "HK", "Hong Kong" }, { "HU", "Hungary" }, { "IS", "Iceland" }, { "IN", "India" },
        { "ID", "Indonesia" }, { "IE", "Ireland" }, { "IL", "Israel" }, { "IT", "Italy" },
        { "JP", "Japan" }, { "KR", "Korea, Republic of" }, { "KW", "Kuwait" }, { "LV", "Latvia" },
        { "LB", "Lebanon" }, { "LT", "Lithuania" }, { "LU", "Luxembourg" }, { "MY", "Malaysia" },
        { "MT", "Malta" }, { "MX", "Mexico" }, { "MA", "Morocco" }, { "NL", "Netherlands" },
        { "NZ", "New Zealand" }, { "NO", "Norway" }, { "OM", "Oman" }, { "PE", "Peru" },
        { "PH", "Philippines" }, { "PL", "Poland" }, { "PT", "Portugal" }, { "QA", "Qatar" },
        { "RO", "Romania" }, { "SA", "Saudi Arabia" }, { "RS", "Serbia" }, { "SG", "Singapore" },
        { "SK", "Slovakia" }, { "SI", "Slovenia" }, { "ZA", "South Africa" }, { "ES", "Spain" },
        { "SE", "Sweden" }, { "CH", "Switzerland" }, { "TW", "Taiwan" }, { "TH", "Thailand" },
        { "TN", "Tunisia" }, { "TR", "Turkey" }, { "UA", "Ukraine" }, { "AE", "United Arab Emirates" },
        { "GB", "United Kingdom" }, { "US", "United States" }, { "UY", "Uruguay" }, { "VN", "Viet Nam" }
    };

    public static List<string> GetCountriesNameList()
    {
        List<string> names = new List<string>();
        // GetLength(0) is the row count. Column 1 of each row is the name and column 0 is the
        // code.
        for (int i = 0; i < Countries.GetLength(0); i++)
        {
            names.Add(Countries[i, 1]);
        }
        return names;
    }

    public static string GetCountryCodeFromIndex(int index)
    {
        // An index out of range, such as -1, gives an empty string instead of throwing. Index 0
        // gives "AR".
        return index >= 0 && index < Countries.GetLength(0) ? Countries[index, 0] : string.Empty;
    }

    /// <summary>
    /// The dropdown index of the country; 0 (the first) when the code is unknown or empty.
    /// </summary>
    public static int GetIndexFromCountryCode(string code)
    {
        for (int i = 0; i < Countries.GetLength(0); i++)
        {
            // The match ignores case, so "gb" finds the "GB" row. A null code matches no row,
            // because no entry is null.
            if (string.Equals(Countries[i, 0], code, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        // The fallback selects the first row, Argentina, so an unknown code shows a real country.
        return 0;
    }

    /// <summary>
    /// The dropdown index of the profession; 0 (the first) when it is unknown or empty.
    /// </summary>
    public static int GetIndexOfProfession(string profession)
    {
        // Array.IndexOf matches exactly and is case-sensitive. A null or unlisted name gives -1,
        // which becomes 0, "Homeowner".
        int index = Array.IndexOf(ProfessionList, profession);
        return index < 0 ? 0 : index;
    }

    public static string GetProfession(int index)
    {
        // With 11 professions, index 10 gives "Other" and index 11 gives an empty string.
        return index >= 0 && index < ProfessionList.Length ? ProfessionList[index] : string.Empty;
    }
}
