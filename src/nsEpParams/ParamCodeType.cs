/*
 * Lists parameter codes: connection settings, home directory, factory, process, workspace,
 * facility and operator codes and names, work result and lot fields, and a NOTHING member.
 */
namespace nsEpParams
{
    public enum ParamCodeType
    {
        HomeDir,
        ServerIP,
        PortNO,
        FactoryCD,
        FactoryNM,
        ProcessCD,
        ProcessNM,
        WorkSpaceCD,
        WorkSpaceNM,
        FacilityCD,
        FacilityNM,
        OperatorCD,
        OperatorNM,
        WORDK_ORD_NO,
        RESULT_NO,
        RESULT_SEQ,
        LOT_NO,
        ITEM_CD,
        PROD_QTY,
        NOTHING
    }
}
