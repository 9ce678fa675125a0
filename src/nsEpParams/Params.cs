namespace nsEpParams
{
    /// <summary>
    /// 폼에 넘기는 파라미터. ParamCodeType 하나에 문자열 하나.
    /// </summary>
    public class Params
    {
        private string[] m_szValues = new string[(int)ParamCodeType.NOTHING];

        public string this[ParamCodeType code]
        {
            get { return m_szValues[(int)code]; }
            set { m_szValues[(int)code] = value; }
        }
    }
}
