using System;
using System.Collections.Generic;
using Autofac.Features.Metadata;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Создает AdmTopWrapper-ы определенных типов. Фабрика действует совместно с Autofac.
    /// Для каждого конкретного типа необходимо зарегистрировать классы, наследующиеся от IAdmTopWrapper и
    /// AdmTopWrapperCreator соответственно. Помимо этого необходимо указать соответствие типов AdmObject-ов 
    /// к типам обработчиков.
    /// </summary>
    public class AdmTopWrapperFactory : IAdmTopWrapperFactory
    {
        /// <summary>
        /// Each creator carries "AdmObjectType" metadata holding either a Type or a Predicate of
        /// IAdmTop. Creators without that key are ignored.
        /// </summary>
        public AdmTopWrapperFactory(IEnumerable<Meta<AdmTopWrapperCreator>> wrapperCreators)
        {
            if (wrapperCreators == null)
                throw new ArgumentNullException("wrapperCreators");
            
            this.wrapperCreators = wrapperCreators;
        }

        /// <summary>
        /// Создает соответствующий AdmTopWrapper для данного AdmObject-а.
        /// </summary>
        public IAdmTopWrapper CreateWrapper(IAdmTop admObject, AdmTopWrapperContext context)
        {
            if (admObject == null)
                throw new ArgumentNullException("admObject");
            if (context == null)
                throw new ArgumentNullException("context");
            
            Type admObjectType = admObject.GetType();
            // Creators are tried in sequence order and the first match wins, so when a base type
            // is registered its creator can hide a more specific one that comes later.
            foreach (var metaCreator in wrapperCreators)
            {
                // Without this check the indexer below would throw for creators registered without
                // the key.
                if (!metaCreator.Metadata.ContainsKey("AdmObjectType"))
                    continue;
                
                object typeOrPredicateObject = metaCreator.Metadata["AdmObjectType"];

                // Тип обрабатываемого данным обработчиком AdmObject-а.
                var admObjectSupportedType = typeOrPredicateObject as Type;
                if (admObjectSupportedType != null)
                {
                    // Uses assignability, so a creator registered for a base type or interface
                    // also serves every derived type.
                    if (admObjectSupportedType.IsAssignableFrom(admObjectType))
                        return metaCreator.Value(admObject, context);
                }
                else
                {
                    // Можно указать лямбда-функцию, которая отработает на входной AdmObject и
                    // вернет соответствует ли данный объект обработчику.
                    var admObjectPredicate = typeOrPredicateObject as Predicate<IAdmTop>;
                    if (admObjectPredicate != null && admObjectPredicate(admObject))
                        return metaCreator.Value(admObject, context);
                }
            }

            // Общий случай - создаем IAdmTopWrapper.
            return new AdmTopWrapper(admObject, context);
        }

        /// <summary>
        /// Skips creator matching and null checks and always returns the general wrapper.
        /// </summary>
        public IAdmTopWrapper CreateWrapperForFastBound(IAdmTop admObject, AdmTopWrapperContext context)
        {
            return new AdmTopWrapper(admObject, context);
        }

        private IEnumerable<Meta<AdmTopWrapperCreator>> wrapperCreators;
    }
}
