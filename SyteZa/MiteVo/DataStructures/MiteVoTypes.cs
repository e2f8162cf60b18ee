using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// Data structure that represents data about driver
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// The default instance uses ID -1, empty strings and no phones. AccountBalance and
        /// MaxCredit stay 0 and can only be set through the full constructor.
        /// </summary>
        public UserInfo()
        {
            ID = -1;
            FirstName = string.Empty;
            Phones = new Phone[0];
            Address = new AddressInfo();
            Email = string.Empty;
            Gender = true;
            Login = string.Empty;
            SecondName = string.Empty;
            AccountBalance = 0;
            Patronymic = string.Empty;
        }

		public UserInfo(int id, [NotNull] string firstName, [NotNull] string secondName, [NotNull] string patronymic, [NotNull] string login, bool? gender,
                        [NotNull] string email, [NotNull] AddressInfo address, [NotNull] Phone[] phones, decimal accountBalance, decimal maxCredit)
		{
			ID = id;
			FirstName = firstName;
			SecondName = secondName;
			Patronymic = patronymic;
			Login = login;
			Gender = gender;
			Email = email;
            Address = address;
            Phones = phones;
            AccountBalance = accountBalance;
            MaxCredit = maxCredit;
		}

	    public int ID { get; set; }

		public string FirstName { get; set; }

		public string SecondName { get; set; }

		public string Patronymic { get; set; }

		public string Login { get; set; }

		public bool? Gender { get; set; }

		public string Email { get; set; }

		public AddressInfo Address { get; set; }

		public Phone[] Phones { get; set; }

        public decimal AccountBalance { get; private set; }

        public decimal MaxCredit
        {
            get;
            private set;
        }

        /// <summary>
        /// This trims surrounding whitespace from the text fields in place. Null values stay null,
        /// and Address and Phones are not touched.
        /// </summary>
        public void CorrectFields()
        {
			FirstName = FirstName != null ? FirstName.Trim() : FirstName;
            SecondName = SecondName != null ? SecondName.Trim() : SecondName;
            Patronymic = Patronymic != null ? Patronymic.Trim() : Patronymic;
            Login = Login != null ? Login.Trim() : Login;
            Email = Email != null ? Email.Trim() : Email;
        }

        /// <summary>
        /// The name is built in surname-first order. For example, SecondName "Ivanov", FirstName
        /// "Ivan" and Patronymic "Petrovich" give "Ivanov Ivan Petrovich". A null or empty
        /// patronymic adds no trailing space, but a null first name still leaves the separating
        /// space.
        /// </summary>
        public string GetFullname()
        {
            return
                String.Format("{0} {1}{2}", SecondName ?? string.Empty, FirstName ?? string.Empty,
                              (String.IsNullOrEmpty(Patronymic) ? string.Empty : (" " + Patronymic)));
        }
    }

    /// <summary>
    /// Extended driver information dat astructure
    /// </summary>
	[Serializable]
	public class EmployeeInfo : UserInfo
	{
		/// <summary>
		/// Creates a new instance of EmployeeInfo class
		/// </summary>
		public EmployeeInfo()
		{
		    GroupIDs = new int[0];
			NickName = string.Empty;
			AllowedPermissions = UserRoleType.EMPLOYEE;
			Permissions = UserRoleType.EMPLOYEE;
		}

		/// <summary>
		/// Creates a new instance of EmployeeInfo class
		/// </summary>
		/// <param name="login">Login name</param>
		/// <param name="phones">Phone</param>
		/// <param name="serverRoles">Permissions list</param>
		public EmployeeInfo(string login, [NotNull] Phone[] phones, [NotNull] ServerRole[] serverRoles)
			: this(-1, string.Empty, string.Empty, string.Empty, string.Empty, login, true, string.Empty, null, null, phones, serverRoles, null)
		{
		}

		public EmployeeInfo(int id, [NotNull] string firstName, [NotNull] string secondName, [NotNull] string patronymic,
							string nickName,
							[NotNull] string login, bool? gender, [NotNull] string email,
                            [CanBeNull] byte[] photo, [CanBeNull] AddressInfo address, [NotNull] Phone[] phones, [NotNull] ServerRole[] serverRoles,
                            [CanBeNull] IEnumerable<IRoleInfo> roleSpecificData,
                            decimal accountBalance, decimal maxCredit)
			: base(id, firstName, secondName, patronymic, login, gender, email, address, phones, accountBalance, maxCredit)
		{
		    // Without server roles the employee falls back to EMPLOYEE for both permission sets
		    // and has no groups. ServerRoles below still stores the argument as passed, including
		    // null.
		    if (serverRoles == null || serverRoles.Length == 0) {
                Permissions = UserRoleType.EMPLOYEE;
                AllowedPermissions = UserRoleType.EMPLOYEE;
                GroupIDs = new int[0];
		    } else {
                // Permissions is the bitwise OR of every role, whether allowed or not. Aggregate
                // without a seed would throw on an empty sequence, which the Length check above
                // rules out.
                Permissions = serverRoles.Select(role => role.Role).Aggregate(
                    (currentRole, nextRole) => currentRole | nextRole);
                var allowedServerRoles = serverRoles.Where(role => role.RoleAllowed);
                // AllowedPermissions combines only the roles flagged RoleAllowed. When none are
                // flagged it is 0, not EMPLOYEE, so it can be narrower than Permissions.
                AllowedPermissions = allowedServerRoles.Count() > 0
                                         ? allowedServerRoles.Select(role => role.Role).Aggregate(
                                             (currentRole, nextRole) => currentRole | nextRole)
                                         : 0;
                // Only positive group ids count as groups. Several roles in the same group yield
                // that id once because of Distinct.
                var serverRoleGroups = serverRoles.Where(role => role.GroupId > 0);

                if (serverRoleGroups.Count() > 0) {
                    GroupIDs = serverRoleGroups.Select(role => role.GroupId).Distinct().ToArray();

                } else {

                    GroupIDs = new int[0];
                }
		    }

		    NickName = nickName;
			PhotoImage = photo;
			ServerRoles = serverRoles;

		    // The role data is copied into this instance's own list, so later changes to the
		    // source sequence are not seen here.
		    if (roleSpecificData != null) {
		        m_roleSpecificData.AddRange(roleSpecificData);
		    }
		}

        public EmployeeInfo(int id, [NotNull] string firstName, [NotNull] string secondName, [NotNull] string patronymic,
                            string nickName,
                            [NotNull] string login, bool? gender, [NotNull] string email,
                            [CanBeNull] byte[] photo, [CanBeNull] AddressInfo address, [NotNull] Phone[] phones, [NotNull] ServerRole[] serverRoles,
                            [CanBeNull] IEnumerable<IRoleInfo> roleSpecificData)
            : this(id, firstName, secondName, patronymic, nickName, login, gender, email, photo, address, phones, serverRoles, roleSpecificData, 0, 0)
        {
        }

        /// <summary>
        /// The copy goes through the overload that passes a zero balance and a zero credit, so
        /// AccountBalance and MaxCredit are not carried over. ApplicationVersion and IpAddress are
        /// not copied either. GroupIDs and both permission sets are recomputed from ServerRoles.
        /// The arrays, photo and address are shared with the source, not cloned.
        /// </summary>
        public EmployeeInfo(EmployeeInfo employee)
            : this(employee.ID, employee.FirstName, employee.SecondName,employee.Patronymic, employee.NickName, employee.Login, employee.Gender,
            employee.Email, employee.PhotoImage, employee.Address, employee.Phones, employee.ServerRoles, employee.m_roleSpecificData)
        {
        }

		/// <summary>
		/// Group ids
		/// </summary>
		public int[] GroupIDs { get; set; }

		/// <summary>
		/// Nickname
		/// </summary>
		public string NickName { get; set; }

		/// <summary>
		/// Gets or sets phot object
		/// </summary>
		public byte[] PhotoImage { get; set; }

		/// <summary>
		/// Gets ore sets permissions list
		/// </summary>
		public UserRoleType Permissions { get; private set; }

		public UserRoleType AllowedPermissions { get; private set; }

		/// <summary>
		/// Employee serverroles
		/// </summary>
		public ServerRole[] ServerRoles { get; set; }

		/// <summary>
		/// Application version
		/// </summary>
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// Employee ip address
		/// </summary>
		public string IpAddress { get; set; }

		/// <summary>
		/// Checks whether used has specified access rule
		/// </summary>
		/// <param name="combined">User permissions</param>
		/// <param name="role">Access rule</param>
		/// <returns>Returns True if used has rule, othewisefalses</returns>
		public static bool UserRoleTypePermitted(UserRoleType combined, [NotNull] UserRoleType role)
		{
			// Every bit of role must be present in combined. A role value of 0 is therefore always
			// permitted.
			return (combined & role) == role;
		}

		/// <summary>
		/// Checks whether used has one of the specified access rules
		/// </summary>
		/// <param name="combined">User permissions</param>
		/// <param name="roles">Array of access rules</param>
		/// <returns>Returns True if used has rule, othewisefalses</returns>
		public static bool UserRoleTypePermitted(UserRoleType combined, [NotNull] UserRoleType[] roles)
		{
			// True if any single entry is fully contained in combined. An empty array gives false.
			return roles.Any(role => (combined & role) == role);
		}

        /// <summary>
        /// A null or empty filter admits every employee. An employee without groups passes only if
        /// the filter contains -1. Otherwise at least one group id must be shared; for example,
        /// filter {3, 7} and employee {7} pass, while filter {3} and employee {7} do not.
        /// </summary>
        public static bool GroupsFitsForGroupFilter([CanBeNull] ICollection<int> employeeGroupIds, [CanBeNull] ICollection<int> filterGroupIds)
        {
            if (filterGroupIds == null || filterGroupIds.Count == 0) {
                return true;
            }
            // Count() on an ICollection uses its Count property, so this check does not enumerate
            // the collection.
            if (employeeGroupIds == null || employeeGroupIds.Count() == 0)
            {
				return filterGroupIds.Contains(-1);
            }

			return filterGroupIds.Intersect(employeeGroupIds).Count() > 0;
        }

	    public void AddRoleData([NotNull] IRoleInfo roleData) {
	        m_roleSpecificData.Add(roleData);
	    }

        private readonly List<IRoleInfo> m_roleSpecificData = new List<IRoleInfo>();

        public override string ToString()
        {
            string name = String.Format("{0} {1}", FirstName ?? string.Empty, SecondName ?? string.Empty);
            // Only an exactly empty nickname is left out. The nickname is appended in parentheses
            // directly after the name, with no space.
            name += NickName == string.Empty ? string.Empty : "(" + NickName + ")";
            return name;
        }
	}

    /// <summary>
    /// Текстовый оффер
    /// </summary>
    [Serializable]
    public class TextOrderInfoEx
    {
        /// <summary>
        /// Id заказа
        /// </summary>
        public int OrderId { get; private set; }

        /// <summary>
        /// Информация о заказе
        /// </summary>
        public MobileOrderInfo Order { get; private set; }

        /// <summary>
        /// Признак того, что заказ принят
        /// </summary>
        public bool IsAccepted { get; set; }

        /// <summary>
        /// Сообщение, отправляемое в мобильном приложении
        /// </summary>
        public string OrderMessage { get; private set; }

        public OrderType OrderType { get; private set; } 

        public TextOrderInfoEx() {}

        /// <summary>
        /// The order must be non-null. Its id, offer message and type are captured now, so later
        /// changes to the order are not reflected in OrderMessage or OrderType.
        /// </summary>
        public TextOrderInfoEx(MobileOrderInfo order, bool isAccepted)
        {
            OrderId = order.OrderId;
            Order = order;
            IsAccepted = isAccepted;
            OrderMessage = order.OfferOrderMessage;
            OrderType = order.Type;
        }

        /// <summary>
        /// Устанавливает текст OrderMessage
        /// </summary>
        /// <param name="newMessageText"></param>
        public void ChangeOrderMessageText(string newMessageText)
        {
            OrderMessage = newMessageText;
        }
    }

	/// <summary>
	/// Заказ биржи
	/// </summary>
	public class MobileBourseOrder
	{
		public int OrderId { get; private set; }

		public string Address { get; private set; }

		public string Description { get; private set; }

		public string Properties { get; private set; }

		public string StartTime { get; private set; }

		public string Route { get; private set; }

		public SyteZa.DORLELIO.Common.OrderType Type { get; private set; }

		public double Cost { get; private set; }

		public double DriverWithholding { get; private set; }

		public string Owner { get; private set; }

		public MobileBourseOrder() { }
	}

/// <summary>
/// Информация о результате подтверждения получения заказа
/// </summary>
public class OrderConfirmationResultInfo
{
    /// <summary>
    /// Номер заказа
    /// </summary>
    public int OrderId { get; private set; }

    /// <summary>
    /// Тип заказа
    /// </summary>
    public SyteZa.DORLELIO.Common.OrderType OrderType { get; private set; }

    public string OrderDescription { get; private set; }

    /// <summary>
    /// Результат
    /// </summary>
    public OrderConfirmationResult Result { get; private set; }

    public OrderConfirmationResultInfo() { }

    public OrderConfirmationResultInfo(int orderId, SyteZa.DORLELIO.Common.OrderType orderType, string orderDescription, OrderConfirmationResult result)
    {
        OrderId = orderId;
        OrderType = orderType;
        OrderDescription = orderDescription;
        Result = result;
    }
}
}

namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// Data structure that represents information about driver's car
    /// </summary>
    [System.Serializable]
    public class ShortCarInfo
    {
        private int m_carID = -1;
        private string m_carNumber = string.Empty;
        private int m_propertyValueSetID = -1;

        /// <summary>
        /// Creates a new instance of ShortCarInfo class
        /// </summary>
        public ShortCarInfo()
        {
        }

        /// <summary>
        /// Creates a new instance of ShortCarInfo class
        /// </summary>
        /// <param name="carID">car id</param>
        /// <param name="carNumber">car number</param>
        /// <param name="propertyValueSetID">car property sets</param>
        public ShortCarInfo(int carID, string carNumber, int propertyValueSetID)
        {
            m_carID = carID;
            m_carNumber = carNumber;
            m_propertyValueSetID = propertyValueSetID;
        }

        /// <summary>
        /// Creates a new instance of ShortCarInfo class
        /// </summary>
        /// <param name="carID">car id</param>
        /// <param name="carNumber">car number</param>
        public ShortCarInfo(int carID, string carNumber)
        {
            m_carID = carID;
            m_carNumber = carNumber;
        }

        /// <summary>
        /// gets and sets carID
        /// </summary>
        public int CarID
        {
            get { return m_carID; }
            set { m_carID = value; }
        }

        /// <summary>
        /// gets and sets carNumber
        /// </summary>
        public string CarNumber
        {
            get { return m_carNumber; }
            set { m_carNumber = value; }
        }

        /// <summary>
        /// gets and sets propertyValueSetID
        /// </summary>
        public int PropertyValueSetID
        {
            get { return m_propertyValueSetID; }
            set { m_propertyValueSetID = value; }
        }

        #region Equality members

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only the exact ShortCarInfo type can compare equal, so an instance of a derived
            // class never equals a base instance.
            if (obj.GetType() != typeof (ShortCarInfo)) return false;
            return Equals((ShortCarInfo) obj);
        }

        public bool Equals(ShortCarInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Object.Equals on the car numbers treats two null numbers as equal.
            return other.m_carID == m_carID && Equals(other.m_carNumber, m_carNumber) &&
                   other.m_propertyValueSetID == m_propertyValueSetID;
        }

        /// <summary>
        /// The hash combines the same three fields that Equals compares, using the multiplier 397;
        /// unchecked lets the products wrap on overflow. All three fields are settable, so changing
        /// them while the object is a dictionary key or set member makes it unreachable there.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = m_carID;
                result = (result*397) ^ (m_carNumber != null ? m_carNumber.GetHashCode() : 0);
                result = (result*397) ^ m_propertyValueSetID;
                return result;
            }
        }

        #endregion // Equality members
    }

    /// <summary>
    /// Структура данных содержащая информацию о геообъекте типа метки
    /// </summary>
    public class GeoMark : GeoObject
    {
        public GeoMark()
        {
            TypeID = -1;
        }

        /// <summary>
        /// Создает новый исземпляр класса аналогичного структуре данных
        /// </summary>
        /// <param name="id">Уникальный номер объекта</param>
        /// <param name="typeId">Code of object type</param>
        /// <param name="name">Name string</param>
        /// <param name="color">Color integer that encodes RGB</param>
        /// <param name="geoPoint">Objects earth corrdinates</param>
        /// <param name="radius">Mark circle radius</param>
        public GeoMark(int id, int typeId, string name, double radius, int color, LatLong geoPoint)
            : base(id, name, color, new List<LatLong>(new [] { geoPoint }))
        {
            TypeID = typeId;
            Radius = radius;
        }

        /// <summary>
        /// Создает новый исземпляр класса аналогичного структуре данных
        /// </summary>
        /// <param name="id">Уникальный номер объекта</param>
        /// <param name="typeID">Code of object type</param>
        /// <param name="name">Name string</param>
        /// <param name="color">Color integer that encodes RGB</param>
        /// <param name="geoPoint">Objects earth corrdinates</param>
        /// <param name="radius">Mark circle radius</param>
        /// <param name="photo">Photo image in jpeg format</param>
        public GeoMark(int id, int typeID, string name, double radius, int color, LatLong geoPoint, byte[] photo) : this(id, typeID, name, radius, color, geoPoint)
        {
            PhotoImage = photo;
        }
        /// <summary>
        /// Определяет код типа объекта
        /// </summary>
        public int TypeID { get; set; }
        
        /// <summary>
        /// Определяет радиус маркера
        /// </summary>
        public double Radius { get; set; }

        public byte[] PhotoImage { get; set; }
        
        /// <summary>
        /// Возвращает координаты центра объекта в земных коодинатах
        /// </summary>
        /// <returns></returns>
        public override LatLong GetCenter()
        {
            LatLong retVal = null;
            if (PointsList.Count > 0)
            {
                retVal = PointsList[0];
            }
            return retVal;
        }

        /// <summary>
        /// The mark is a circle around the first point of PointsList. Without any points no
        /// location is inside.
        /// </summary>
        public override bool PointInObject(LatLong point)
        {
            // The point argument is dereferenced only when the mark has points, so it must be
            // non-null in that case.
            if (PointsList.Count > 0)
            {
                var center = PointsList[0];
                var lat1 = center.Latitude;
                var lat2 = point.Latitude;
                var long1 = center.Longitude;
                var long2 = point.Longitude;

                // Identical coordinates return true before any trigonometry, so a point at the
                // centre is inside whatever Radius holds.
                if ((lat1 == lat2) && (long1 == long2))
                {
                    return true;
                }
                else
                {
                    var d2r = Math.PI/180.0; // degrees to radians
                    var dLAT1 = lat1*d2r;
                    var dLAT2 = lat2*d2r;
                    var dLONG1 = long1*d2r;
                    var dLONG2 = long2*d2r;
                    // The cosine of the central angle comes from the spherical law of cosines.
                    // Rounding can push it slightly above 1 for nearly equal points, and Math.Acos
                    // returns NaN there, so it is clamped to 1.
                    var cosAngle = Math.Min(1.0, Math.Sin(dLAT1)*Math.Sin(dLAT2) + Math.Cos(dLAT1)*Math.Cos(dLAT2)*Math.Cos(dLONG2 - dLONG1));
                    // Acos gives the angle in radians; dividing by d2r turns it into degrees, and
                    // one degree of arc is taken as 60 nautical miles. For example, a 0.5 degree
                    // angle gives 30 nautical miles.
                    var Distance = (60*((Math.Acos(cosAngle))/d2r));

                    // One nautical mile is 1852 m, so 30 nautical miles is 55.56 km. Radius is
                    // therefore compared in kilometres.
                    Distance = 1852*Distance/1000.0; // Distance in km
                    return (Distance <= Radius);
                }
            }
            return false;
        }          

        /// <summary>
        /// The base part is always copied. The mark fields are copied only when other is a GeoMark,
        /// and the photo array is shared rather than cloned.
        /// </summary>
        public override void Copy(GeoObject other)
        {
            base.Copy(other);
            var markObj = other as GeoMark;
            if (markObj != null)
            {
                TypeID = markObj.TypeID;
                Radius = markObj.Radius;
                PhotoImage = markObj.PhotoImage;
            }
        }
    }
}

namespace SyteZa.MiteVo.DataStructures
{
	//// Оффер на заказ
	public class OfferOrder
	{
		public int OrderId { get; private set; }

		public string OfferOrderMessage { get; private set; }

        public SyteZa.DORLELIO.Common.OrderType Type { get; private set; }

        public bool HideOffer { get; private set; }

		public OfferOrder() {}

        public OfferOrder(int orderId, string offerOrderMessage, SyteZa.DORLELIO.Common.OrderType type, bool hideOffer)
        {
			OrderId = orderId;
			OfferOrderMessage = offerOrderMessage;
		    Type = type;
		    HideOffer = hideOffer;
		}
    }
}

namespace SyteZa.DORLELIO.Common
{
	/// <summary>
	/// Data structure that represents information about active driver
	/// </summary>
	public class ActiveDriverInfo
	{
		private ClientStatus m_driverStatus;
		private int m_driverID = -1;
		private string m_driverName = "";
		private Phone[] m_driverPhones = new Phone[] {};
		private LatLong m_geoPoint = new LatLong();

		/// <summary>
		/// Creates a new instance of ActiveDriverInfo class
		/// </summary>
		public ActiveDriverInfo()
		{
		}

		/// <summary>
		/// Creates a new instance of ActiveDriverInfo class
		/// </summary>
		/// <param name="driverID">Driver id</param>
		/// <param name="driverName">Driver name</param>
		/// <param name="driverStatus">Driver status</param>
		/// <param name="driverPhones">List of driver phones</param>
		/// <param name="geoPoint">Driver geopoint</param>
		public ActiveDriverInfo(int driverID, string driverName, ClientStatus driverStatus, Phone[] driverPhones,
		                        LatLong geoPoint)
		{
			m_driverID = driverID;
			m_driverName = driverName;
			m_driverStatus = driverStatus;
			m_driverPhones = driverPhones;
			m_geoPoint = geoPoint;
		}

		/// <summary>
		/// gets and sets Driver ID
		/// </summary>
		public int DriverID
		{
			get { return m_driverID; }
			set { m_driverID = value; }
		}

		/// <summary>
		/// gets and sets Driver name
		/// </summary>
		public string DriverName
		{
			get { return m_driverName; }
			set { m_driverName = value; }
		}

		/// <summary>
		/// gets and sets Driver status (logined, paused)
		/// </summary>
		public ClientStatus DriverStatus
		{
			get { return m_driverStatus; }
			set { m_driverStatus = value; }
		}

		/// <summary>
		/// gets and sets list of driver phones
		/// </summary>
		public Phone[] DriverPhones
		{
			get { return m_driverPhones; }
			set { m_driverPhones = value; }
		}
		
		/// <summary>
		/// gets and sets driver geopoint
		/// </summary>
		public LatLong GeoPoint
		{
			get { return m_geoPoint; }
			set { m_geoPoint = value; }
		}

		/// <summary>
		/// Only the name and status appear in the text; the id, phones and position are left out.
		/// </summary>
		public override string ToString()
		{
			string retVal = "";

			retVal += "Name: " + m_driverName + ", Status: " + m_driverStatus;

			return retVal;
		}
	}
}

namespace SyteZa.MiteVo.Enums
{
    public static class EmployeeServiceExtension
    {
        /// <summary>
        /// Each service type maps to either a driver-side or a group-side subtype. Any value not
        /// listed, including newly added enum members, throws ArgumentException.
        /// </summary>
        public static EmployeeServiceSubType GetServiceSubtype(this EmployeeServiceType service)
        {
            switch (service)
            {
                case EmployeeServiceType.OfflineMode:
                case EmployeeServiceType.OrdersFromDispatcher:
                case EmployeeServiceType.OrdersFromWebSite:
                    return EmployeeServiceSubType.DriverService;

                case EmployeeServiceType.VirtualDispatcherCallService:
                case EmployeeServiceType.CallbackService:
                case EmployeeServiceType.VirtualDispatcherOutgoingCallService:
                    return EmployeeServiceSubType.GroupService;

                default:
                    throw new ArgumentException("Invalid service");
            }
        }
    }
}

namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// Информация об активном диспетчере
    /// </summary>
    public class ActiveManagerInfo
    {
        /// <summary>
        /// Id Диспетчера
        /// </summary>
        public int DispatcherId { get; private set; }

        /// <summary>
        /// Фио диспетчера
        /// </summary>
        public string DispatcherName { get; private set; }

        /// <summary>
        /// Статус диспетчера
        /// </summary>
        public DispatcherStatus Status { get; private set; }

        public ActiveManagerInfo() {}

        public ActiveManagerInfo(int dispatcherId, string dispatcherName, DispatcherStatus status)
        {
            DispatcherId = dispatcherId;
            DispatcherName = dispatcherName;
            Status = status;
        }
    }
}
