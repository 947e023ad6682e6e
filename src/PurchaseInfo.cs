/// <summary>
/// Carries its code in m_Result; a non-zero "result" of the answer reaches the error callback.
/// </summary>
public class PurchaseInfo
{
	public int			m_Result;
	public string		m_str_Product_ID;

	public ItemType		m_PaymentType;
	public int			m_PaymentAmount;
	public ItemType		m_MerchandiseType;
	public int			m_MerchandiseAmount;
}
