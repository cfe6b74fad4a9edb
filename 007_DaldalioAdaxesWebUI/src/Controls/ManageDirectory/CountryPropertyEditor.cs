using System;
using System.Collections.Generic;
using System.Resources;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
  /// <summary>
  /// Represents a country property editor control.
  /// </summary>
  public class CountryPropertyEditor : SmartPropertyEditor
  {
    /// <summary>
    /// Shared by every editor instance and built at most once per application domain, on first read
    /// of CountriesMap.
    /// </summary>
    private static Dictionary<string, int> countriesMap;
    private static readonly object countriesMapSyncRoot = new object();
    private PropertyInfo coEditorInfo;
    private PropertyInfo countryCodeEditorInfo;

    /// <summary>
    /// Gets or sets a value indicating whether to save empty values as empty strings or as <see langword="null"/> values.
    /// </summary>
    /// <exclude/>
    public bool InsertNullValuesIfNoValue
    {
      get
      {
        return ViewStateAccessor.GetValue<bool>("InsertNullValuesIfNoValue", true);
      }
      set
      {
        ViewStateAccessor.SetValue<bool>("InsertNullValuesIfNoValue", value);
      }
    }

    /// <exclude/>
    public override string PropertyName
    {
      get
      {
        return "c";
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    /// <exclude/>
    protected override bool Editable
    {
      get
      {
        // The country is stored in three attributes ("c", "co" and "countryCode"), so the editor
        // is editable only when all three are.
        return base.Editable && coEditorInfo.Editable && countryCodeEditorInfo.Editable;
      }
    }

    /// <summary>
    /// Lazily builds the code map with double-checked locking: the unlocked null test skips the
    /// lock once the map exists, and the second test inside the lock stops two threads that both
    /// saw null from building it twice.
    /// </summary>
    internal static IDictionary<string, int> CountriesMap
    {
      get
      {
        if (countriesMap == null)
        {
          lock (countriesMapSyncRoot)
          {
            if (countriesMap == null)
            {
              countriesMap = CreateCountriesMap();
            }
          }
        }

        return countriesMap;
      }
    }

    /// <exclude/>
    protected override PropertyModification[] GetModifications()
    {
      var map = new List<PropertyModification>();

      // GetValues holds the two-letter codes chosen in the editor; null means the user left the
      // country empty.
      var country = GetValues();
      if (country == null)
      {
        // When the setting is off, an empty country adds nothing to the map and the stored
        // attributes are left as they are.
        if (InsertNullValuesIfNoValue)
        {
          // removing all values
          map.Add(new PropertyModification("c"));
          // countryCode is written as a single 0 rather than null, so the numeric code is reset to
          // zero instead of being removed.
          map.Add(new PropertyModification("countryCode", new object[] {0}));
          map.Add(new PropertyModification("co"));
        }
      }
      else
      {
        // foundNotAll becomes true at the first code that has no numeric entry or no resource
        // string; after that no more lookups are made for the rest of the list.
        bool foundNotAll = false;
        object[] cos = new object[country.Count];
        object[] coCodes = new object[country.Count];
        object[] abrCos = new object[country.Count];
        int i = 0;
        // The three arrays are filled in the same order, so index i in each refers to the same
        // country.
        foreach (string isoCode in country)
        {
          cos[i] = isoCode;
          if (!foundNotAll)
          {
            // The map ignores case, so "de" and "DE" give the same number, 276.
            if (CountriesMap.ContainsKey(isoCode))
            {
              coCodes[i] = CountriesMap[isoCode];
            }
            else
            {
              foundNotAll = true;
            }
          }

          if (!foundNotAll)
          {
            try
            {
              // The resource string for the code becomes the "co" value, for example "DE" gives
              // the text stored under the key DE.
              abrCos[i] = global::Resources.Countries.ResourceManager.GetString(isoCode);
            }
            catch (MissingManifestResourceException)
            {
              foundNotAll = true;
            }
          }
          ++i;
        }

        // "c" is always written, even when a code could not be resolved.
        map.Add(new PropertyModification("c", cos));
        // "co" and "countryCode" are written only when every code resolved; otherwise both keep
        // their old values rather than being filled with partial arrays.
        if (!foundNotAll)
        {
          map.Add(new PropertyModification("countryCode", coCodes));
          map.Add(new PropertyModification("co", abrCos));
        }
      }

      return map.ToArray();
    }

    /// <exclude/>
    protected override IList<string> AffectedPropertyNames
    {
      // The country is written to "c", "co" and "countryCode", so all three are fetched and bound.
      get { return new string[] { PropertyName, "co", "countryCode" }; }
    }

    /// <exclude/>
    protected override void DataBind(IDictionary<string, PropertyInfo> data)
    {
      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      // DataBind needs the "co" and "countryCode" data that AffectedPropertyNames asked for; if
      // either was not fetched, binding stops with a clear error instead of a null reference later
      // in Editable.
      if (!data.ContainsKey("co"))
      {
        string errBinding = ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate, "co");
        throw new InvalidOperationException(errBinding);
      }

      coEditorInfo = data["co"];

      if (!data.ContainsKey("countryCode"))
      {
        string errBinding = ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate, "countryCode");
        throw new InvalidOperationException(errBinding);
      }

      countryCodeEditorInfo = data["countryCode"];

      // The base binding runs last, after both related editor infos are set, so that Editable can
      // already read them.
      base.DataBind(data);
    }

    internal override ValueEditorPanel CreateValueEditorPanel(int index)
    {
      return new CountryValueEditorPanel(index, this);
    }

    /// <summary>
    /// Maps two-letter country codes to their numeric codes, ignoring case. Dictionary.Add throws
    /// on a duplicate key, so each code may appear only once. Leading zeros such as 004 are only
    /// decimal literals and are stored as 4.
    /// </summary>
    private static Dictionary<string, int> CreateCountriesMap()
    {
      var result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
      // UN Statistics Division (http://unstats.un.org/unsd/methods/m49/m49alpha.htm).
      result.Add("AF", 004); // Afghanistan
      result.Add("AX", 248); // Aland Islands
      result.Add("AL", 008); // Albania
      result.Add("DZ", 012); // Algeria
      result.Add("AS", 016); // American Samoa
      result.Add("AD", 020); // Andorra
      result.Add("AO", 024); // Angola
      result.Add("AI", 660); // Anguilla
      result.Add("AQ", 010); // Antarctica
      result.Add("AG", 028); // Antigua and Barbuda
      result.Add("AR", 032); // Argentina
      result.Add("AM", 051); // Armenia
      result.Add("AW", 533); // Aruba
      result.Add("AU", 036); // Australia
      result.Add("AT", 040); // Austria
      result.Add("AZ", 031); // Azerbaijan
      result.Add("BS", 044); // Bahamas
      result.Add("BH", 048); // Bahrain
      result.Add("BD", 050); // Bangladesh
      result.Add("BB", 052); // Barbados
      result.Add("BY", 112); // Belarus
      result.Add("BE", 056); // Belgium
      result.Add("BZ", 084); // Belize
      result.Add("BJ", 204); // Benin
      result.Add("BM", 060); // Bermuda
      result.Add("BT", 064); // Bhutan
      result.Add("BO", 068); // Bolivia
      result.Add("BA", 070); // Bosnia
      result.Add("BW", 072); // Botswana
      result.Add("BV", 074); // Bouvet Island
      result.Add("BR", 076); // Brazil
      result.Add("IO", 086); // British Indian Ocean Territory
      result.Add("BN", 096); // Brunei
      result.Add("BG", 100); // Bulgaria
      result.Add("BF", 854); // Burkina Faso
      result.Add("BI", 108); // Burundi
      result.Add("KH", 116); // Cambodia
      result.Add("CM", 120); // Cameroon
      result.Add("CA", 124); // Canada
      result.Add("CV", 132); // Cape Verde
      result.Add("KY", 136); // Cayman Islands
      result.Add("CF", 140); // Central African Republic
      result.Add("TD", 148); // Chad
      result.Add("CL", 152); // Chile
      result.Add("CN", 156); // China
      result.Add("CX", 162); // Christmas Island
      result.Add("CC", 166); // Cocos (Keeling) Islands
      result.Add("CO", 170); // Columbia
      result.Add("KM", 174); // Comoros
      result.Add("CG", 178); // Congo
      result.Add("CD", 180); // Congo D.R. 
      result.Add("CK", 184); // Cook Islands
      result.Add("CR", 188); // Costa Rica
      result.Add("CI", 384); // Cote d’Ivoire
      result.Add("HR", 191); // Croatia
      result.Add("CU", 192); // Cuba
      result.Add("CY", 196); // Cyprus
      result.Add("CZ", 203); // Czech Republic
      result.Add("DK", 208); // Denmark
      result.Add("DJ", 262); // Djibouti
      result.Add("DM", 212); // Dominica
      result.Add("DO", 214); // Dominican Republic
      result.Add("EC", 218); // Ecuador
      result.Add("EG", 818); // Egypt
      result.Add("SV", 222); // El Salvador
      result.Add("GQ", 226); // Equatorial Guinea
      result.Add("ER", 232); // Eritrea
      result.Add("EE", 233); // Estonia
      result.Add("ET", 231); // Ethiopia
      result.Add("FK", 238); // Falkland Islands
      result.Add("FO", 234); // Faroe Islands
      result.Add("FJ", 242); // Fiji
      result.Add("FI", 246); // Finland
      result.Add("FR", 250); // France, metropolitan 
      result.Add("GF", 254); // French Guiana
      result.Add("PF", 258); // French Polynesia
      result.Add("TF", 260); // French Southern Territories
      result.Add("GA", 266); // Gabon
      result.Add("GM", 270); // Gambia
      result.Add("GE", 268); // Georgia
      result.Add("DE", 276); // Germany
      result.Add("GH", 288); // Ghana
      result.Add("GI", 292); // Gibraltar
      result.Add("GR", 300); // Greece
      result.Add("GL", 304); // Greenland
      result.Add("GD", 308); // Grenada
      result.Add("GP", 312); // Guadeloupe
      result.Add("GU", 316); // Guam
      result.Add("GT", 320); // Guatemala
      result.Add("GG", 831); // Guernsey
      result.Add("GN", 324); // Guinea
      result.Add("GW", 624); // Guinea-Bissau
      result.Add("GY", 328); // Guyana
      result.Add("HT", 332); // Haiti
      result.Add("HM", 334); // Heard Island and McDonald Islands
      result.Add("VA", 336); // Holy See
      result.Add("HN", 340); // Honduras
      result.Add("HK", 344); // Hong Kong
      result.Add("HU", 348); // Hungary
      result.Add("IS", 352); // Iceland
      result.Add("IN", 356); // India
      result.Add("ID", 360); // Indonesia
      result.Add("IR", 364); // Iran
      result.Add("IQ", 368); // Iraq
      result.Add("IE", 372); // Ireland
      result.Add("IM", 833); // Isle of Man
      result.Add("IL", 376); // Israel
      result.Add("IT", 380); // Italy
      result.Add("JM", 388); // Jamaica
      result.Add("JP", 392); // Japan
      result.Add("JE", 832); // Jersey
      result.Add("JO", 400); // Jordan
      result.Add("KZ", 398); // Kazakhstan
      result.Add("KE", 404); // Kenya
      result.Add("KI", 296); // Kiribati
      result.Add("KP", 408); // Korea, DPR
      result.Add("KR", 410); // Korea, Republic of
      result.Add("KW", 414); // Kuwait
      result.Add("KG", 417); // Kyrgyzstan
      result.Add("LA", 418); // Laos
      result.Add("LV", 428); // Latvia
      result.Add("LB", 422); // Lebanon
      result.Add("LS", 426); // Lesotho
      result.Add("LR", 430); // Liberia
      result.Add("LY", 434); // Libyan Arab Jamahiriya
      result.Add("LI", 438); // Liechtenstein
      result.Add("LT", 440); // Lithuania
      result.Add("LU", 442); // Luxembourg
      result.Add("MO", 446); // Macao, China
      result.Add("MK", 807); // Macedonia, The Former Yugoslav Republic of 
      result.Add("MG", 450); // Madagascar
      result.Add("MW", 454); // Malawi
      result.Add("MY", 458); // Malaysia
      result.Add("MV", 462); // Maldives
      result.Add("ML", 466); // Mali
      result.Add("MT", 470); // Malta
      result.Add("MH", 584); // Marshall Islands
      result.Add("MQ", 474); // Martinique
      result.Add("MR", 478); // Mauritania
      result.Add("MU", 480); // Mauritius
      result.Add("YT", 175); // Mayotte
      result.Add("MX", 484); // Mexico
      result.Add("FM", 583); // Micronesia, FS
      result.Add("MD", 498); // Moldova
      result.Add("MC", 492); // Monaco
      result.Add("MN", 496); // Mongolia
      result.Add("ME", 499); // Montenegro
      result.Add("MS", 500); // Montserrat
      result.Add("MA", 504); // Morocco
      result.Add("MZ", 508); // Mozambique
      result.Add("MM", 104); // Myanmar
      result.Add("NA", 516); // Namibia
      result.Add("NR", 520); // Nauru
      result.Add("NP", 524); // Nepal
      result.Add("NL", 528); // Netherlands
      result.Add("AN", 530); // Netherlands Antilles
      result.Add("NC", 540); // New Caledonia
      result.Add("NZ", 554); // New Zealand
      result.Add("NI", 558); // Nicaragua
      result.Add("NE", 562); // Niger
      result.Add("NG", 566); // Nigeria
      result.Add("NU", 570); // Niue
      result.Add("NF", 574); // Norfolk Island
      result.Add("MP", 580); // Northern Mariana Islands
      result.Add("NO", 578); // Norway
      result.Add("OM", 512); // Oman
      result.Add("PK", 586); // Pakistan
      result.Add("PW", 585); // Palau
      result.Add("PS", 275); // Palestinian Territory, occupied
      result.Add("PA", 591); // Panama
      result.Add("PG", 598); // Papua New Guinea
      result.Add("PY", 600); // Paraquay
      result.Add("PE", 604); // Peru
      result.Add("PH", 608); // Philippines
      result.Add("PN", 612); // Pitcairn
      result.Add("PL", 616); // Poland
      result.Add("PT", 620); // Portugal
      result.Add("PR", 630); // Puerto Rico
      result.Add("QA", 634); // Qatar
      result.Add("RE", 638); // Reunion
      result.Add("RO", 642); // Romania
      result.Add("RU", 643); // Russian Federation
      result.Add("RW", 646); // Rwanda
      result.Add("BL", 652); // Saint Barthelemy
      result.Add("SH", 654); // Saint Helena
      result.Add("KN", 659); // Saint Kitts and Nevis
      result.Add("LC", 662); // Saint Lucia
      result.Add("MF", 663); // Saint Martin (French part)
      result.Add("PM", 666); // Saint Pierre and Miquelon
      result.Add("VC", 670); // Saint Vincent and the Grenadines
      result.Add("WS", 882); // Samoa
      result.Add("SM", 674); // San Marino
      result.Add("ST", 678); // Sao Tome and Principe
      result.Add("SA", 682); // Saudi Arabia
      result.Add("SN", 686); // Senegal
      result.Add("RS", 688); // Serbia
      result.Add("SC", 690); // Seychelles
      result.Add("SL", 694); // Sierra Leone
      result.Add("SG", 702); // Singapore
      result.Add("SK", 703); // Slovakia
      result.Add("SI", 705); // Slovenia
      result.Add("SB", 090); // Solomon Islands
      result.Add("SO", 706); // Somalia
      result.Add("ZA", 710); // South Africa
      result.Add("GS", 239); // South Georgia and the South Sandwich Islands
      result.Add("ES", 724); // Spain
      result.Add("LK", 144); // Sri Lanka
      result.Add("SD", 736); // Sudan
      result.Add("SR", 740); // Suriname
      result.Add("SJ", 744); // Svalbard and Jan Mayen
      result.Add("SZ", 748); // Swaziland
      result.Add("SE", 752); // Sweden
      result.Add("CH", 756); // Switzerland
      result.Add("SY", 760); // Syrian Arab Republic
      result.Add("TW", 158); // Taiwan, Province of China
      result.Add("TJ", 762); // Tajikistan
      result.Add("TZ", 834); // Tanzania, United Republic of
      result.Add("TH", 764); // Thailand
      result.Add("TL", 626); // Timor-Leste
      result.Add("TG", 768); // Togo
      result.Add("TK", 772); // Tokelau
      result.Add("TO", 776); // Tonga
      result.Add("TT", 780); // Trinidad and Tobago
      result.Add("TN", 788); // Tunisia
      result.Add("TR", 792); // Turkey
      result.Add("TM", 795); // Turkmenistan
      result.Add("TC", 796); // Turks and Caicos Islands
      result.Add("TV", 798); // Tuvalu
      result.Add("UG", 800); // Uganda
      result.Add("UA", 804); // Ukraine
      result.Add("AE", 784); // United Arab Emirates
      result.Add("GB", 826); // United Kingdom
      result.Add("US", 840); // United States
      result.Add("UM", 581); // United States Minor Outlying Islands
      result.Add("UY", 858); // Uruguay
      result.Add("UZ", 860); // Uzbekistan
      result.Add("VU", 548); // Vanuatu
      result.Add("VE", 862); // Venezuela
      result.Add("VN", 704); // Vietnam
      result.Add("VG", 092); // Virgin Islands
      result.Add("VI", 850); // Virgin Islands
      result.Add("WF", 876); // Wallis and Futuna
      result.Add("EH", 732); // Western Sahara
      result.Add("YE", 887); // Yemen
      result.Add("ZM", 894); // Zambia
      result.Add("ZW", 716); // Zimbabwe
      return result;
    }

    private class CountryValueEditorPanel : ValueEditorPanel
    {
      public CountryValueEditorPanel(int index, CountryPropertyEditor parentEditor)
        : base(index, parentEditor)
      {
      }

      protected override DropDownList CreateValueRangeControl(ValueRangeConstraintInfo rangeConstraint)
      {
        var result = base.CreateValueRangeControl(rangeConstraint);

        // Each list item's value is a country code; its text is replaced by the localized country
        // name.
        foreach (ListItem item in result.Items)
        {
          // Blank items, such as an empty "no value" entry, keep their text.
          if (!string.IsNullOrEmpty(item.Value))
          {
            try
            {
              item.Text = global::Resources.Countries.ResourceManager.GetString(item.Value);
            }
            catch (MissingManifestResourceException)
            {
            }
          }
        }

        return result;
      }
    }
  }
}
