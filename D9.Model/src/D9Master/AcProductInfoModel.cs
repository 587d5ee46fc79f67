/*
 * Serializable set of branding values for an AId and user code: the logo image bytes and text, the
 * system title, service texts, and the software name, address, post and URL.
 */
using System;

namespace D9.Model.D9Master
{
    [Serializable]
    public  class AcProductInfoModel
    {
        public int Id { get; set; }
        public int AId { get; set; }
        public string UserCode { get; set; }
        public byte[] LogoImg { get; set; }
        public string LogoText { get; set; }
        public string SystemTitle { get; set; }
        public string SoftServiceText { get; set; }
        public string SoftService { get; set; }
        public string SoftName { get; set; }
        public string SoftAddr { get; set; }
        public string SoftPost { get; set; }
        public string SoftUrl { get; set; }
    }
}
