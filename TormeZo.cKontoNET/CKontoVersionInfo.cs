/*
 * Reports what GetVersionInfo found; both dates stay null when no validity range is parsed.
 */
namespace TormeZo.cKontoNET
{
    using System;

    public class CKontoVersionInfo
    {
        public bool cKontoModuleMissing { get; set; }
        public string Version { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
    }
}
