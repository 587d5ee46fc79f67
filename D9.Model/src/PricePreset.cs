namespace D9.Model
{
    /// <summary>
    /// 预设价
    /// </summary>
    public enum PricePreset
    {
        /// <summary>
        /// Zero means no preset price is selected.
        /// </summary>
        None=0,

        /// <summary>
        /// 预设价一
        /// </summary>
        [EnumDescription("1131010")]
        Price1=1,
        /// <summary>
        /// 预设价二
        /// </summary>
        [EnumDescription("1131110")]
        Price2=2,
        /// <summary>
        /// 预设价三
        /// </summary>
        [EnumDescription("1131210")]
        Price3=3,
        /// <summary>
        /// 预设价四
        /// </summary>
        [EnumDescription("1131310")]
        Price4 = 4,
        /// <summary>
        /// 预设价五
        /// </summary>
        [EnumDescription("1131410")]
        Price5 = 5,
        /// <summary>
        /// 预设价六
        /// </summary>
        [EnumDescription("1132010")]
        Price6 = 6,
        /// <summary>
        /// 预设价七
        /// </summary>
        [EnumDescription("1132110")]
        Price7 = 7,
        /// <summary>
        /// 预设价八
        /// </summary>
        [EnumDescription("1132210")]
        Price8 = 8,

        /// <summary>
        /// 预设价九
        /// </summary>
        [EnumDescription("1132310")]
        Price9 = 9,
        /// <summary>
        /// 预设价十
        /// </summary>
        [EnumDescription("1132410")]
        Price10 = 10,
        /// <summary>
        /// 预设价十一
        /// </summary>
        [EnumDescription("1132510")]
        Price11 = 11,
        /// <summary>
        /// 预设价十二
        /// </summary>
        [EnumDescription("1132610")]
        Price12 = 12,
        /// <summary>
        /// 预设价十三
        /// </summary>
        [EnumDescription("1132710")]
        Price13 = 13,
        /// <summary>
        /// 预设价十四
        /// </summary>
        [EnumDescription("1132810")]
        Price14 = 14,
        /// <summary>
        /// 预设价十五
        /// </summary>
        [EnumDescription("1132910")]
        Price15 = 15,
        /// <summary>
        /// 预设价十六
        /// </summary>
        [EnumDescription("1133010")]
        Price16 = 16,
        /// <summary>
        /// 预设价十七
        /// </summary>
        [EnumDescription("1133110")]
        Price17 = 17,
        /// <summary>
        /// 预设价十八
        /// </summary>
        [EnumDescription("1133210")]
        Price18 = 18,
        /// <summary>
        /// 预设价十九
        /// </summary>
        [EnumDescription("1133310")]
        Price19 = 19,
        /// <summary>
        /// 预设价二十
        /// </summary>
        [EnumDescription("1133410")]
        Price20 = 20
    }
}
