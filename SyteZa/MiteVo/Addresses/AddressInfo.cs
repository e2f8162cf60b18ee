using System;
using System.Linq;
using System.Text;
using SyteZa.DORLELIO.Common;
using Mitevo.Common.Diagnostics;

namespace SyteZa.MiteVo.Addresses
{
    /// <summary>
    /// Класс содержит основную информацию об адресе.
    /// </summary>
    public class AddressInfo
    {
        /// <summary>
        /// Наименование региона
        /// </summary>
        private string m_areaName;

        /// <summary>
        /// Наименование округа
        /// </summary>
        private string m_areaDistrictName;

        /// <summary>
        /// Название города
        /// </summary>
        private string m_cityName;

        /// <summary>
        /// Название района
        /// </summary>
        private string m_localityName;

        /// <summary>
        /// Название улицы
        /// </summary>
        private string m_streetName;

        /// <summary>
        /// Название объекта для навигации (аэропорта, станции и т.п.)
        /// </summary>
        private string m_objectName;

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public AddressInfo()
            : this(-1, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, new LatLong(), -1,  AddressPrecision.WithoutCoordinates, string.Empty)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public AddressInfo(int addressId, string countryName, string areaName, string areaDistrictName, string cityName, string localityName, string postalCode, string streetName, string objectName, string houseNumber, string apartmentNumber, LatLong geoPoint, Int32 entranceNumber, AddressPrecision precision, string nearestPoint)
        {
            // Every text field goes through its property setter, so address parts pass through
            // ConvertField even when built here.
            Id = addressId;
            CountryName = countryName;
            AreaName = areaName;
            AreaDistrictName = areaDistrictName;
            CityName = cityName;
            LocalityName = localityName;
            PostalCode = postalCode;
            StreetName = streetName;
            ObjectName = objectName;
            HouseNumber = houseNumber;
            ApartmentNumber = apartmentNumber;
            // The given LatLong is stored by reference, not copied; only the copy constructor
            // makes a new point.
            GeoPoint = geoPoint;
            EntranceNumber = entranceNumber;
            Precision = precision;
            NearestPoint = nearestPoint;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public AddressInfo(int addressId, string countryName, string areaName, string areaDistrictName, string cityName, LatLong geoPoint)
            : this(addressId, countryName, areaName, areaDistrictName, cityName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, geoPoint, -1, AddressPrecision.Exact, string.Empty )
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="address">Объект, из которого будут скопированы все значения</param>
        public AddressInfo(AddressInfo address)
            : this(address.Id, address.CountryName, address.AreaName, address.AreaDistrictName, address.CityName, address.LocalityName, address.PostalCode, address.StreetName, address.ObjectName, address.HouseNumber, address.ApartmentNumber, address.GeoPoint != null ? new LatLong(address.GeoPoint) : null, address.EntranceNumber, address.Precision, address.NearestPoint)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Идентификатор адреса. Уникален для всей системы.
        /// </summary>
        public Int32 Id { get; set; }

        /// <summary>
        /// Наименование страны
        /// </summary>
        public string CountryName { get; set; }

        /// <summary>
        /// Наименование области
        /// </summary>
        public string AreaName
        {
            get { return m_areaName; }
            set { m_areaName = ConvertField(value); }
        }

        /// <summary>
        /// Наименование округа
        /// </summary>
        public string AreaDistrictName
        {
            get { return m_areaDistrictName; }
            set { m_areaDistrictName = ConvertField(value); }
        }

        /// <summary>
        /// Наименование города
        /// </summary>
        public string CityName
        {
            get { return m_cityName; }
            set { m_cityName = ConvertField(value); }
        }

        /// <summary>
        /// Наименование района
        /// </summary>
        public string LocalityName
        {
            get { return m_localityName; }
            set { m_localityName = ConvertField(value); }
        }

        /// <summary>
        /// Почтовый индекс
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// Наименование улицы
        /// </summary>
        public string StreetName
        {
            get { return m_streetName; }
            set { m_streetName = ConvertField(value); }
        }
        /// <summary>
        /// Наименование объекта для навигации (аэропорта, станции и т.п.)
        /// </summary>
        public string ObjectName
        {
            get { return m_objectName; }
            set { m_objectName = ConvertField(value); }
        }

        /// <summary>
        /// Наименование номера дома
        /// </summary>
        public string HouseNumber { get; set; }

        /// <summary>
        /// Наименование номера квартиры
        /// </summary>
        public string ApartmentNumber { get; set; }

        /// <summary>
        /// Айдишник подьезда
        /// </summary>
        public Int32 EntranceNumber { get; set; }

        /// <summary>
        /// Географическая точка для маршрутизации
        /// </summary>
        public LatLong GeoPoint { get; set; }

        /// <summary>
        /// Точность топонима до дома или улицы
        /// </summary>
        public AddressPrecision Precision { get; set; }

        /// <summary>
        /// Ближайшая опорная точка к заказу
        /// </summary>
        public string NearestPoint { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Преобразует поле адреса к валидному виду
        /// </summary>
        /// <param name="addressField">Значение поля адреса</param>
        private static string ConvertField(string addressField)
        {
            // Returns the value unchanged, so null and surrounding spaces survive until Correct is
            // called.
            return addressField;
        }

        /// <summary>
        /// Возвращает строку местоположения в виде - улица, номер дома-квартиры.
        /// </summary>
        private string GetStreetLocationPart()
        {
            StringBuilder builder = new StringBuilder();
            // The street part starts only from a street; a house or apartment number without a
            // street is dropped.
            if (!String.IsNullOrEmpty(StreetName))
                builder.Append(GetStreetString());

            // The house number is appended only after a non-empty street text.
            if (!String.IsNullOrEmpty(HouseNumber) && !String.IsNullOrEmpty(builder.ToString()))
                builder.AppendFormat(" {0}", HouseNumber);

            // The apartment goes after the house with a dash, e.g. "Lenina 5-12"; without a street
            // it is dropped too.
            if (!String.IsNullOrEmpty(ApartmentNumber) && !String.IsNullOrEmpty(builder.ToString()))
                builder.AppendFormat("-{0}", ApartmentNumber);

            return builder.ToString();
        }

        /// <summary>
        /// Возвращает строку местоположения в виде - улица, номер дома-квартиры/подъезд.
        /// </summary>
        protected string GetStreetLocationWithEntrance()
        {
            // For now the result is the same as GetStreetLocationPart; no entrance is added.
            StringBuilder builder = new StringBuilder(GetStreetLocationPart());
            return builder.ToString();
        }

        /// <summary>
        /// Возвращает строку местоположения в виде - город, объект навигации.
        /// </summary>
        protected string GetObjectLocation()
        {
            StringBuilder builder = new StringBuilder();
            if (!String.IsNullOrEmpty(CityName))
                builder.Append(GetCityString());

            if (!string.IsNullOrEmpty(ObjectName))
            {
                // A bare comma with no space joins city and object, e.g. "Saratov,Airport".
                if (!string.IsNullOrEmpty(builder.ToString()))
                    builder.Append(",");
                builder.Append(ObjectName);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Возвращает строку местоположения в виде - почтовый индекс, город, объект навигации
        /// </summary>
        private string GetObjectLocationWithPostal()
        {
            // PostalCode may be null; the builder then starts empty and no leading comma is added.
            StringBuilder builder = new StringBuilder(PostalCode);
            var objectLocation = GetObjectLocation();
            if(!string.IsNullOrEmpty(objectLocation))
            {
                if (!string.IsNullOrEmpty(builder.ToString()))
                    builder.Append(",");
                builder.Append(objectLocation);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Формирует строку улицы.
        /// </summary>
        private static string GetStreetString(string street, string locality, string city)
        {
            // The locality is left out when it is empty or exactly equals the city name
            // (case-sensitive).
            if (String.IsNullOrEmpty(street) || String.IsNullOrEmpty(locality) || locality.Equals(city))
                return street;

            // Always true at this point, since the empty locality returned above; the result is
            // e.g. "Lenina(Dygai)".
            if (!string.IsNullOrEmpty(locality))
                return String.Format("{0}({1})", street, locality);
            
            return street;
        }

        /// <summary>
        /// Формирует строку города.
        /// </summary>
        private static string GetCityString(string city, string area, string areaDistrict)
        {
            // With no city the result is the city as given (null or empty), even if area parts
            // exist.
            if ( String.IsNullOrEmpty(area) && String.IsNullOrEmpty(areaDistrict) || String.IsNullOrEmpty(city))
                return city;

            // Example: city "Saratov", area "MO", district "Balakovo" gives "Saratov (MO,
            // Balakovo)"; with no district, "Saratov (MO)".
            return String.Format("{0} ({1}{2})", city, area, !string.IsNullOrEmpty(areaDistrict) ?  String.Format(", {0}", areaDistrict) : string.Empty);
        }

        /// <summary>
        /// Корректирует данные в объекте. Удаляет лишние пробелы. Устанавливает координаты
        /// </summary>
        public void Correct()
        {
            // Nulls are replaced first because the Trim calls below would throw on null.
            if (CountryName == null) CountryName = string.Empty;
            if (AreaName == null) AreaName = string.Empty;
            if (AreaDistrictName == null) AreaDistrictName = string.Empty;
            if (CityName == null) CityName = string.Empty;
            if (LocalityName == null) LocalityName = string.Empty;
            if (PostalCode == null) PostalCode = string.Empty;
            if (ObjectName == null) ObjectName = string.Empty;
            if (StreetName == null) StreetName = string.Empty;
            if (HouseNumber == null) HouseNumber = string.Empty;
            if (ApartmentNumber == null) ApartmentNumber = string.Empty;

            if (GeoPoint == null)
                GeoPoint = new LatLong();

            CountryName = CountryName.Trim();
            AreaName = AreaName.Trim();
            AreaDistrictName = AreaDistrictName.Trim();
            CityName = CityName.Trim();
            LocalityName = LocalityName.Trim();
            PostalCode = PostalCode.Trim();
            ObjectName = ObjectName.Trim();
            StreetName = StreetName.Trim();
            HouseNumber = HouseNumber.Trim();
            ApartmentNumber = ApartmentNumber.Trim();

            // Zero and values below -1 are folded into -1, which stands for "no entrance" across
            // this class.
            if (EntranceNumber == 0 || EntranceNumber < -1)
                EntranceNumber = -1;

            //Разбираем строку на предмет того, что сюда кинули смешанные данные
            string street, locality;
            // A street written as "Street (Locality)" is split so the locality moves to its own
            // field.
            ParseStreetText(StreetName, out street, out locality);
            // The fields are overwritten only when a locality was found; otherwise the trimmed
            // street stays as is.
            if (!string.IsNullOrEmpty(locality))
            {
                StreetName = street;
                LocalityName = locality;
            }


            string city, area, areaDistinct;
            // A city written as "City (Area, District)" is split; without an area the city text is
            // kept whole.
            ParseCityText(CityName, out city, out area, out areaDistinct);
            if(!string.IsNullOrEmpty(area))
            {
                CityName = city;
                AreaName = area;
                AreaDistrictName = areaDistinct;
            }

        }

        /// <summary>
        /// Возвращает строку с описанием в формате - улица, номер дома. почтовый индекс, город, объект навигации
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(GetStreetLocationWithEntrance());
            
            var objectLocation = GetObjectLocationWithPostal();
            if (!string.IsNullOrEmpty(objectLocation))
            {
                if (!string.IsNullOrEmpty(builder.ToString()))
                    builder.Append(", ");
                // The text is appended as is, so braces in an address part are kept literally.
                builder.Append(objectLocation);
            }

            // Only reached when both parts are empty, which needs an empty city; it never adds
            // anything.
            if (builder.Length == 0 && !string.IsNullOrEmpty(CityName))
            {
                builder.Append(CityName);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Возвращает строку с описанием в формате - улица, номер дома. город, объект навигации
        /// </summary>
        public string GetShortDescription()
        {
            StringBuilder builder = new StringBuilder(GetStreetLocationWithEntrance());
            var objectLocation = GetObjectLocation();
            if (!string.IsNullOrEmpty(objectLocation))
            {
                if (!string.IsNullOrEmpty(builder.ToString()))
                    builder.Append(", ");
                builder.Append(objectLocation);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Возвращает строку с описанием в формате - улица, номер дома. почтовый индекс, город, объект навигации, страна
        /// </summary>
        public string GetFullDescription()
        {
            StringBuilder builder = new StringBuilder(GetStreetLocationPart());

            var objectLocation = GetObjectLocationWithPostal();
            if (!string.IsNullOrEmpty(objectLocation))
            {
                if (!string.IsNullOrEmpty(builder.ToString()))
                    builder.Append(", ");
                builder.Append(objectLocation);
            }

            // The country is added only after some other text, so a country alone gives an empty
            // string.
            if (!string.IsNullOrEmpty(CountryName) && !string.IsNullOrEmpty(builder.ToString()))
                builder.AppendFormat(", {0}", CountryName);

            return builder.ToString();
        }

        /// <summary>
        /// Equals on the left operand is used, so two different addresses with equal fields compare
        /// as equal.
        /// </summary>
        public static bool operator ==(AddressInfo address1, AddressInfo address2)
        {
            // Two nulls are equal; null on the left only is unequal; null on the right makes
            // Equals return false.
            if (ReferenceEquals(null, address1) && ReferenceEquals(null, address2))
                return true;

            if (ReferenceEquals(null, address1))
                return false;

            return address1.Equals(address2);
        }

        public static bool operator !=(AddressInfo address1, AddressInfo address2)
        {
            return !(address1 == address2);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Проверяет, указан ли город
        /// </summary>
        public bool IsComplete
        {
            get
            {
                // Only the city counts toward completeness; street and house may be empty.
                return !String.IsNullOrEmpty(CityName);
            }
        }

        /// <summary>
        /// Проверяет заполнены ли информационные поля
        /// </summary>
        public bool InformationDataFilled
        {
            get
            {
                return !String.IsNullOrEmpty(PostalCode) || !String.IsNullOrEmpty(CityName);
            }
        }

        /// <summary>
        /// Проверяет заполнены ли информационные и функциональные поля - координаты
        /// </summary>
        public bool FunctionalDataFilled
        {
            get
            {
                // Needs the text fields and a usable point; the default LatLong of (90, 180) fails
                // IsValid.
                return InformationDataFilled && GeoPoint != null && GeoPoint.IsValid;
            }
        }
        #endregion

        #region Разбор строк

        /// <summary>
        /// Splits "Street (Locality)" at the first "(" and last ")". Throws on null input, since
        /// Contains is called before the try.
        /// </summary>
        public static void ParseStreetText(string stringWithParentheses, out string streetName, out string localityName)
        {
            streetName = stringWithParentheses;
            localityName = string.Empty;

            // Text without both brackets is returned whole as the street, with an empty locality.
            if (!stringWithParentheses.Contains("(")
                ||
                !stringWithParentheses.Contains(")"))
                return;

            try
            {
                var indexOfStartParentheses = stringWithParentheses.IndexOf('(');
                var indexOfEndParentheses = stringWithParentheses.LastIndexOf(')');

                if (indexOfStartParentheses == -1 || indexOfEndParentheses == -1)
                    return;

                // For ")x(" the end comes before the start, so the text is kept whole.
                if (indexOfEndParentheses < indexOfStartParentheses)
                    return;

                // Example: "Lenina (Dygai)" gives street "Lenina" and locality "Dygai"; text after
                // the last ")" is discarded.
                streetName = stringWithParentheses.Substring(0, indexOfStartParentheses).Trim();
                localityName = stringWithParentheses.Substring(indexOfStartParentheses + 1,
                                                                      indexOfEndParentheses - indexOfStartParentheses - 1).Trim();
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Получает слова из строки вида
        /// "Саратов ( МО, Балаковский район)"
        /// </summary>
        public static void ParseCityText(string stringWithParentheses, out string cityName, out string areaName, out string areaDistrictName)
        {
            // Throws on null input, like ParseStreetText.
            cityName = stringWithParentheses;
            areaName = string.Empty;
            areaDistrictName = string.Empty;

            if (!stringWithParentheses.Contains("(")
                ||
                !stringWithParentheses.Contains(")"))
                return;

            try
            {
                int indexOfStartParentheses = stringWithParentheses.IndexOf('(');
                int indexOfEndParentheses = stringWithParentheses.LastIndexOf(')');
                // Only the first comma in the whole string is used, even when it lies before "(".
                int comma = stringWithParentheses.IndexOf(',');

                if (indexOfStartParentheses == -1 || indexOfEndParentheses == -1)
                    return;

                if (indexOfEndParentheses < indexOfStartParentheses)
                    return;

                cityName = stringWithParentheses.Substring(0, indexOfStartParentheses).Trim();

                // No comma: everything inside the brackets becomes the area.
                if(comma == -1)
                {
                    areaName = stringWithParentheses.Substring(indexOfStartParentheses + 1,
                                                               indexOfEndParentheses - indexOfStartParentheses - 1).Trim();
                }else if(comma > indexOfStartParentheses && comma < indexOfEndParentheses)
                {
                    // Example: "Saratov ( MO, Balakovo)" gives city "Saratov", area "MO", district
                    // "Balakovo".
                    areaName = stringWithParentheses.Substring(indexOfStartParentheses + 1,
                                                                      comma - indexOfStartParentheses - 1).Trim();
                    areaDistrictName = stringWithParentheses.Substring(comma + 1,
                                                                             indexOfEndParentheses - comma - 1).Trim();
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        /// <summary>
        /// Получает слова из строки вида
        /// "ул. Чернышевского (ст. Дыгай)"
        /// </summary>
        public static string GetStreetName(string stringWithParentheses)
        {
            string streetName, localityName;

            ParseStreetText(stringWithParentheses, out streetName, out localityName);
            
            return streetName;
        }

        /// <summary>
        /// Получает слова из строки вида
        /// "Саратов ( МО, Балаковский район)"
        /// </summary>
        public static string GetCityName(string stringWithParentheses)
        {
            string cityName, areaName, areaDistinct;

            ParseCityText(stringWithParentheses, out cityName, out areaName, out areaDistinct);
           
            return cityName;
        }
        #endregion

        #region Методы "склейки" параметров в строку
        public static string GetStreet(string street, string locality, string city)
        {
            return GetStreetString(street, locality, city);
        }

        public static string GetCity(string city, string area, string areaDistrict)
        {
            return GetCityString(city, area, areaDistrict);
        }

        public string GetStreetString()
        {
            return GetStreetString(StreetName, LocalityName, CityName);
        }

        public string GetCityString()
        {
            return GetCityString(CityName, AreaName, AreaDistrictName);
        }
        #endregion

        #region equals functions

        /// <summary>
        /// Adds Id and coordinates to FullEquals. Throws if either GeoPoint is null; FullEquals
        /// calls Correct on both first, which sets a default point.
        /// </summary>
        public bool DatabaseEquals(AddressInfo obj)
        {
            return FullEquals(obj)
                   && Equals(obj.Id, Id)
                   && obj.GeoPoint.Equals(GeoPoint);
        }

        /// <summary>
        /// Проверяет равенство адресов по всем полям
        /// </summary>
        /// <param name="obj">Объект, с которым сравнивается текущий</param>
        public bool FullEquals(AddressInfo obj)
        {
            // Apartments compare case-insensitively but postal codes compare exactly; area and
            // district are not compared.
            return PartialEquals(obj) && Equals(obj.PostalCode, PostalCode) && Equals(obj.ApartmentNumber.ToLower(), ApartmentNumber.ToLower());
        }

        /// <summary>
        /// Проверяет равенство адресов
        /// </summary>
        /// <param name="obj">Объект, с которым сравнивается текущий</param>
        public bool PartialEquals(AddressInfo obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            // Both objects are changed by the comparison: they are trimmed, nulls are replaced and
            // bracketed text is split.
            Correct();
            obj.Correct();

            // ToLower uses the current culture, so the result can depend on the thread culture.
            return Equals(obj.CountryName.ToLower(), CountryName.ToLower()) &&
                   Equals(obj.CityName.ToLower(), CityName.ToLower()) &&
                   Equals(obj.LocalityName.ToLower(), LocalityName.ToLower()) &&
                   Equals(obj.StreetName.ToLower(), StreetName.ToLower()) &&
                   Equals(obj.ObjectName.ToLower(), ObjectName.ToLower()) &&
                   Equals(obj.HouseNumber.ToLower(), HouseNumber.ToLower());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check, so a subclass instance never equals an AddressInfo.
            if (obj.GetType() != typeof(AddressInfo)) return false;
            return DatabaseEquals((AddressInfo)obj);
        }

        /// <summary>
        /// Hashes a corrected copy with the same case rules as Equals, so equal addresses hash
        /// alike. The project's overflow checking decides whether the multiply can throw.
        /// </summary>
        public override int GetHashCode()
        {
            var corrected = new AddressInfo(this);
            corrected.Correct();
            var result = corrected.Id;
            result = (result * 397) ^ corrected.CountryName.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.CityName.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.LocalityName.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.PostalCode.GetHashCode();
            result = (result * 397) ^ corrected.StreetName.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.ObjectName.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.HouseNumber.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.ApartmentNumber.ToLower().GetHashCode();
            result = (result * 397) ^ corrected.GeoPoint.GetHashCode();
            return result;
        }

        #endregion
    }
}
