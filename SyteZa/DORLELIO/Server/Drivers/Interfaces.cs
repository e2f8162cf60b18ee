/*
 * Declares two proxy contracts and an enum that numbers remote operations. IDriverProxy holds only
 * void methods, while IServerProxy mixes void calls with calls that return results such as login
 * info, car lists and order data. Each method name of both interfaces has a member of the same
 * name in RemoteCommands, and SendOldCommand appears in both interfaces.
 */
using System;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;

namespace SyteZa.DORLELIO.Server.Drivers
{
	/// <summary>
	/// Nothing returns a value here, so outcomes such as IssueQiwiBillResult and
	/// ResultConfirmExternalOrder arrive as separate calls, named after IServerProxy's
	/// IssueQiwiBill and ConfirmExternalOrder.
	/// </summary>
	public interface IDriverProxy
	{
		void SetDriverState(int currentOrderId, ClientStatus newStatus);
        void SendOfferOrder(OfferOrder offerOrder);
		void SendOrderIsYoursMessage(int orderId, OrderType typeOrder, string orderMessage);
		void SendOrderIsNotYoursMessage(int orderId, OrderType typeOrder, string orderMessage);
        void ChangeOrder(string message, bool needRefreshOrder);
        void OfferSendMessageToCustomer();
        void MessageDeliveredToClient();
        void AddBourseOrder(MobileBourseOrder bourseOrder);
        void RemoveBourseOrder(int orderId);
        void AddAuction(MobileAuction mobileAuction);
        void IssueQiwiBillResult(string result);
        void SendOldCommand(byte[] command);
        void SendOfferExternalOrders(OfferExternalOrder[] offerExternalOrders);
        void DeleteExternalOrders(int[] deletedIds);
        void ResultConfirmExternalOrder(int orderId, string result);
	}

	/// <summary>
	/// Some members return data directly and others are void, so callers of the void members get no
	/// result through this interface.
	/// </summary>
	public interface IServerProxy
	{
		ShortNameInfo[] Login( string deviceId, string platform, string version, ClientType clientType );
		ShortNameInfo Autorization( string deviceId, string login, string password, string version, string platform, ClientType clientType);
        bool CheckSession(string deviceId, string version, int driverId, string carNumber, ClientType clientType);
		ShortCarInfo[] GetCars( int driverId );
		bool SendStatus(ClientStatus status);
		OrderConfirmationResultInfo ConfirmOrder( int orderId );
        void UpdateDriverState();
		bool SetOrderStatus(int orderId, OrderStatus status);
		bool CompleteOrder( int orderId, double cost, ReasonChangeCost reason, string taximeterDetails);
		bool RefuseOrder( int orderId );
		ClientStatusResult CancelAlarm();
        void UpdateGpsData(LatLong position, int speed, DateTime gpsDate, GPSStatus gpsStatus);
		MobileOrderInfo[] GetAllDriverOrders();
        bool SendMessageToCustomer();
        void TakeBourseOrder(int orderId, bool filterByWorkingTime);
        AuctionOfferResult MakeAuctionOffer(int auctionId, double offeredValue, AuctionUnit unit, int waitingTime);
        MobileBourseOrder[] LoadBourseOrders(int maxBourseOrders);
        MobileAuction[] LoadAuctions(int maxAuctions);
        void IssueQiwiBill(double amount);
        /// <summary>
        /// The global:: qualifier names the diagnostics type from the client namespace explicitly,
        /// so it cannot be confused with a similarly named type in the current namespace.
        /// </summary>
        void SendServiceDiagnosticsData(global::MiteVo.DRABETRO.DriverClient.Service.ServiceDiagnosticsItem[] diagnosticsItems);
        string GetTaximeterTariff();
        void SendExecuteCommandTime(string commandName, int executeMilliseconds);
        long Ping(long millisecond);
        void SendOldCommand(byte[] command);
        void RemoveDriverFromDevice();
        void ConfirmExternalOrder(int orderId, ExternalSystem system);
	}

	/// <summary>
	/// Values are implicit and sequential from Login = 0, so inserting or reordering members
	/// changes the numbers of all later ones; if these numbers are exchanged between programs, both
	/// sides must use the same order.
	/// </summary>
	public enum RemoteCommands
	{
		Login = 0,
		GetCars,
		Autorization,
		CheckSession,
		ConfirmOrder,
		RefuseOrder,
		CompleteOrder,
		SendStatus,
        UpdateDriverState,
		SetDriverState,
		SetOrderStatus,
		CancelAlarm,
        UpdateGpsData,
		SendOfferOrder,
		SendOrderIsYoursMessage,
		SendOrderIsNotYoursMessage,
		GetAllDriverOrders,
		ChangeOrder,
        OfferSendMessageToCustomer,
		SendMessageToCustomer,
		MessageDeliveredToClient,
        AddBourseOrder,
        AddAuction,
        TakeBourseOrder,
        MakeAuctionOffer,
        RemoveBourseOrder,
        LoadBourseOrders,
        LoadAuctions,
        IssueQiwiBill,
        IssueQiwiBillResult,
		SendServiceDiagnosticsData,
		GetTaximeterTariff,
        SendExecuteCommandTime,
        Ping,
        SendOldCommand,
        RemoveDriverFromDevice,
        SendOfferExternalOrders,
        DeleteExternalOrders,
        ConfirmExternalOrder,
        /// <summary>
        /// Adding new members after this one keeps every existing number unchanged.
        /// </summary>
        ResultConfirmExternalOrder,
	}
}
