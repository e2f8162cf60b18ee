using SyteZa.DORLELIO.Common;

namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// Идентификатор заказа, по которому клиент определён и его статус.
    /// Если заказ НЕ определён, то статус клиента NOMATCH, orderId = -1
    /// </summary>
    public class ClientStatusResult
    {
        /// <summary>
        /// Id заказа, по которому идентифицирован клиент.
        /// </summary>
        public int OrderId { get; private set; }

        /// <summary>
        /// Статус клиента, в зависимости от его заказов.
        /// </summary>
        public ClientStatus ClientStatus { get; private set; }

        /// <summary>
        /// Leaves OrderId at 0 and the status at its default enum value, not -1 and NOMATCH.
        /// </summary>
        public ClientStatusResult()
        {            
        }

        public ClientStatusResult(int orderId, ClientStatus clientStatus)
        {
            OrderId = orderId;
            ClientStatus = clientStatus;
        }
    }
}
