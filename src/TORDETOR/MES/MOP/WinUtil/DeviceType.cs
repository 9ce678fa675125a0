namespace TORDETOR.MES.MOP.WinUtil
{
    /// <summary>
    ///  Device 유형
    /// </summary>
    public enum DeviceType
    {           
        /// <summary>
        /// Only two kinds exist; adding one changes how switch statements must branch.
        /// </summary>
        PM,
        TM                
    }

   

}
