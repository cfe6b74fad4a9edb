using System;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Defines the class that holds version constants
	/// </summary>
	public class AdaxesVersions
	{
		/// <summary>
		/// 2015.1 version (3.3)
		/// </summary>
        public static readonly Version Adaxes20151 = new Version(3, 3); //15.1

		/// <summary>
		/// 2015.2 version (3.4)
		/// </summary>
        public static readonly Version Adaxes20152 = new Version(3, 4); //15.2

		/// <summary>
		/// 2015.3 version (3.5)
		/// </summary>
        public static readonly Version Adaxes20153 = new Version(3, 5); //15.3

		/// <summary>
		/// 2016.1 version (3.6)
		/// </summary>
        public static readonly Version Adaxes20161 = new Version(3, 6); //16.1

		/// <summary>
		/// 2016.2 version (3.7)
		/// </summary>
        public static readonly Version Adaxes20162 = new Version(3, 7); //16.2

		/// <summary>
		/// 2016.3 version (3.8)
		/// </summary>
        public static readonly Version Adaxes20163 = new Version(3, 8); //16.3

		/// <summary>
		/// 2018.1 version (3.9)
		/// </summary>
        public static readonly Version Adaxes20181 = new Version(3, 9); //18.1

		/// <summary>
		/// 2018.3 version (3.10)
		/// </summary>
        public static readonly Version Adaxes20183 = new Version(3, 10); //18.3

		/// <summary>
		/// 2019.1 version (3.11)
		/// </summary>
        public static readonly Version Adaxes20191 = new Version(3, 11); //19.1

		/// <summary>
		/// 2019.2 version (3.12)
		/// </summary>
        public static readonly Version Adaxes20192 = new Version(3, 12); //19.2

		/// <summary>
		/// 2019.3 version (3.12.1)
		/// </summary>
        public static readonly Version Adaxes20193 = new Version(3, 12, 1); //19.3

		/// <summary>
		/// 2020.1 version (3.13)
		/// </summary>
        public static readonly Version Adaxes20201 = new Version(3, 13); //20.1

		/// <summary>
		/// 2020.3 version (3.13.1)
		/// </summary>
        public static readonly Version Adaxes20203 = new Version(3, 13, 1); //20.3

        /// <summary>
        /// 2021.1 version (3.14)
        /// </summary>
        public static readonly Version Adaxes20211 = new Version(3, 14); //21.1

        /// <summary>
        /// 2022. 1 version (3.15)
        /// </summary>
        public static readonly Version Adaxes2022 = new Version(3, 15);
        
		/// <summary>
		/// 2023.1 version (3.15.1)
		/// </summary>
        public static readonly Version Adaxes20231 = new Version(3, 15, 1); //23.1

        /// <summary>
        /// 2023. 2 version (3.16)
        /// </summary>
        public static readonly Version Adaxes20232 = new Version(3, 16);
        
        /// <summary>
        /// 2024. 1 version (3.17)
        /// </summary>
        public static readonly Version Adaxes2024 = new Version(3, 17);
        
        /// <summary>
        /// 2026. 1 version (3.18)
        /// </summary>
        public static readonly Version Adaxes20261 = new Version(3, 18);
        
        /// <summary>
        /// 2026. 2 version (3.19)
        /// </summary>
        public static readonly Version Adaxes20262 = new Version(3, 19);
	}
}
