/*
 * Pairs a request action type with its HTTP parameter container.
 */
namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
	public interface IRequestAction
	{
		Enums.RequestActionType ActionType {get;}
		HttpParamsContainer HttpParameters{get;}
	}
}
