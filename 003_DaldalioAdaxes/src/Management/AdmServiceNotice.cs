/*
 * Carries one service notice, made of text, type, id and extra data, as a read-only COM-visible
 * value. The constructor sets the fields once and no member changes them afterwards. With the
 * parameterless constructor, the strings stay null and the type keeps the enum's default value.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management
{
    [Guid("8C97DDBE-EC09-4EE9-9FE6-A0D4AB76A006")]
    [ComVisible(true)]
    [Serializable]
    public sealed class AdmServiceNotice : IAdmServiceNotice
    {
        private string text;
        private ADM_SERVICENOTICETYPE_ENUM type;
        private string id;
        private string extraData;

        public AdmServiceNotice()
        {

        }

        public AdmServiceNotice(string text, ADM_SERVICENOTICETYPE_ENUM type, string id, string extraData)
        {
            this.text = text;
            this.type = type;
            this.id = id;
            this.extraData = extraData;
        }

        #region IAdmServiceNotice Members

        public string Text
        {
            get { return text; }
        }

        public ADM_SERVICENOTICETYPE_ENUM Type
        {
            get { return type; }
        }

        public string Id
        {
            get { return id; }
        }

        public string ExtraData
        {
            get { return extraData; }
        }

        #endregion
    }
}
