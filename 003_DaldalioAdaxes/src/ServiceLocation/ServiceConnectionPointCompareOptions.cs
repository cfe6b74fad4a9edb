using System;

namespace Daldalio.Adaxes.ServiceLocation {
	
    /// <summary>
    /// Specifies the properties of the <see cref="ServiceConnectionPoint"/> that will be compared and the way of comparison.
    /// </summary>
    [Flags]
    public enum ServiceConnectionPointCompareOptions {
        
        /// <summary>
        /// Specifies that none of the properties will be compared. Returns zero.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.Path"/> property 
        /// will be compared as a <see cref="Daldalio.Adaxes.Directory.DirectoryRelativePath"/>.
        /// </summary>
        DistinguishedName = 1,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.Path"/> property 
        /// <b>Name</b> component of the 
        /// <see cref="Daldalio.Adaxes.Directory.DirectoryRelativePath"/> will be compared.
        /// </summary>
        CommonName = 2,
        
        /// <summary>
        /// Specifies that the GUIDs will be compared.
        /// </summary>
        Guid = 4,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.Keywords"/> property 
        /// collection will be compared.
        /// </summary>
        Keywords = 8,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.DnsInformation"/> property 
        /// collection will be compared.
        /// </summary>
        DnsInformation = 16,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.BindingInformation"/> 
        /// collection will be compared.
        /// </summary>
        BindingInformation = 32,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.ClassName"/> property will be compared.
        /// </summary>
        ClassName = 64,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.Vendor"/> property will be compared.
        /// </summary>
        Vendor = 128,
        
        /// <summary>
        /// Specifies that the <see cref="ServiceConnectionPoint.Description"/> property will be compared.
        /// </summary>
        Description = 512,
        
        /// <summary>
        /// Specifies that the <b>Name</b> component of the <see cref="ServiceConnectionPoint.Path"/>, 
        /// the <see cref="ServiceConnectionPoint.Keywords"/>, 
        /// the <see cref="ServiceConnectionPoint.DnsInformation"/> and 
        /// the <see cref="ServiceConnectionPoint.BindingInformation"/> collections will be compared.
        /// </summary>
        Default = CommonName | Keywords | DnsInformation | BindingInformation
    }//enum
}//ns
