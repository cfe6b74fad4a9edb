/*
 * Resolves directory object references, either concrete object keys or templates, into directory
 * objects. DirectoryObjectReferenceResolver.ResolveAll turns each reference into a key, expanding
 * templates to a DN for the authenticated user, and fetches all keys in one call, returning an
 * array parallel to the input. DirectoryObjectRefBulkResolver sits in front of it: callers Add
 * references, call ResolveAll once, then TryGet each one, and a reference added more than once is
 * resolved only once.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    internal class DirectoryObjectRefBulkResolver
    {
        /// <summary>
        /// Dictionary key for one reference: a template compared case-insensitively, or a concrete
        /// object key. Any other reference type throws ArgumentException.
        /// </summary>
        private readonly struct ObjectRefKey : IEquatable<ObjectRefKey>
        {
            private readonly string template;
            private readonly DirectoryObjectKey id;


            public ObjectRefKey(DirectoryObjectReferenceDto objRef)
            {
                template = null;
                id = null;

                if (objRef is ConcreteDirectoryObjectReferenceDto concObj)
                {
                    id = concObj.Id;
                }
                else if (objRef is TemplateDirectoryObjectReferenceDto tmplObj)
                {
                    template = tmplObj.Template;
                }
                else
                {
                    throw new ArgumentException();
                }
            }


            /// <summary>
            /// When this key holds a template, only the templates are compared; otherwise the two
            /// ids are compared.
            /// </summary>
            public bool Equals(ObjectRefKey other)
            {
                if (template != null)
                {
                    return StringComparer.OrdinalIgnoreCase.Equals(template, other.template);
                }
                else
                {
                    return id.Equals(other.id);
                }
            }

            public override bool Equals(object obj)
            {
                if (obj is ObjectRefKey arg)
                {
                    return Equals(arg);
                }
                else
                {
                    return false;
                }
            }

            public override int GetHashCode()
            {
                if (template != null)
                {
                    // The leading 1 or 2 sets template keys and id keys apart in the hash, and the
                    // template is hashed case-insensitively to agree with Equals.
                    return HashCode.Combine(1, template.GetHashCode(StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    return HashCode.Combine(2, id.GetHashCode());
                }
            }

            public DirectoryObjectReferenceDto ToObjectRef()
            {
                if (template != null)
                {
                    return new TemplateDirectoryObjectReferenceDto(template);
                }
                else
                {
                    return new ConcreteDirectoryObjectReferenceDto(id);
                }
            }
        }


        private readonly IDirectoryObjectReferenceResolver resolver;
        private readonly Dictionary<ObjectRefKey, DirectoryObjectDto> map
            = new Dictionary<ObjectRefKey, DirectoryObjectDto>();


        public DirectoryObjectRefBulkResolver(IDirectoryObjectReferenceResolver resolver)
        {
            this.resolver = resolver;
        }


        /// <summary>
        /// A repeated reference keeps its single entry; the null value marks it as not yet
        /// resolved.
        /// </summary>
        public void Add(DirectoryObjectReferenceDto objRef)
        {
            var key = new ObjectRefKey(objRef);

            map.TryAdd(key, null);
        }

        /// <summary>
        /// Sends one reference per distinct key to the resolver and writes each result back. The
        /// resolver's output is indexed in step with objRefs, so entry i of resolved belongs to
        /// objRefs[i]. A null result stays null, and TryGet then reports failure.
        /// </summary>
        public void ResolveAll(CreateDirectoryObjectDtoParameters createObjParams)
        {
            if (map.Count == 0)
            {
                return;
            }

            var objRefs = new List<DirectoryObjectReferenceDto>(map.Count);
            foreach (var each in map)
            {
                objRefs.Add(each.Key.ToObjectRef());
            }

            var resolved = resolver.ResolveAll(
                objRefs,
                createObjParams);

            for (int i = 0; i < objRefs.Count; ++i)
            {
                var value = resolved[i];

                var key = new ObjectRefKey(objRefs[i]);

                map[key] = value;
            }
        }

        /// <summary>
        /// Returns false for a reference never added, for one not yet resolved, and for one whose
        /// resolution gave no object.
        /// </summary>
        public bool TryGet(DirectoryObjectReferenceDto objRef, out DirectoryObjectDto result)
        {
            var key = new ObjectRefKey(objRef);

            if (!map.TryGetValue(key, out result)
                || result == null
                )
            {
                return false;
            }

            return true;
        }
    }


    /// <summary>
    /// Registered as the IDirectoryObjectReferenceResolver service.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectReferenceResolver))]
    public class DirectoryObjectReferenceResolver : IDirectoryObjectReferenceResolver
    {
        private readonly IValueReferenceUtils valRefsUtils;
        private readonly IDirectoryObjectKeyResolver objectKeyResolver;


        public DirectoryObjectReferenceResolver(
            IValueReferenceUtils valRefsUtils,
            IDirectoryObjectKeyResolver objectKeyResolver)
        {
            this.valRefsUtils = valRefsUtils;
            this.objectKeyResolver = objectKeyResolver;
        }


        /// <summary>
        /// Result slot i holds the object for references[i], or null when the reference is null,
        /// its template cannot be turned into a DN, or its key finds no object.
        /// </summary>
        public DirectoryObjectDto[] ResolveAll(
            IList<DirectoryObjectReferenceDto> references,
            CreateDirectoryObjectDtoParameters createObjParams)
        {
            ExceptionHelper.ThrowIfNull(references, nameof(references));
            ExceptionHelper.ThrowIfNull(createObjParams, nameof(createObjParams));

            var keys = new DirectoryObjectKey[references.Count];
            for (int i = 0; i < references.Count; ++i)
            {
                var each = references[i];
                if (each == null)
                {
                    continue;
                }

                if (each.ReferenceType == Daldalio.Adaxes.Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceType.DirectoryObject)
                {
                    keys[i] = ((ConcreteDirectoryObjectReferenceDto)each).Id;
                }
                else if (each.ReferenceType == Daldalio.Adaxes.Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceType.Template)
                {
                    var template = ((TemplateDirectoryObjectReferenceDto)each).Template;

                    // The template is expanded for the authenticated user into a DN. A null DN, or
                    // an access or value-reference error, leaves this slot empty instead of
                    // failing the whole batch.
                    DN dnToResolve;
                    try
                    {
                        dnToResolve = valRefsUtils.ResolveDNOnAuthUser(
                            template,
                            ResolveValueReferenceOptions.None);
                        if (dnToResolve == null)
                        {
                            continue;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        continue;
                    }
                    catch (ResolveValueReferencesException)
                    {
                        continue;
                    }

                    keys[i] = new DNDirectoryObjectKey(dnToResolve);
                }
            }

            // Only non-null keys go to the key resolver, all in one call, and the returned
            // dictionary is then read back slot by slot.
            var notNullKeys = new List<DirectoryObjectKey>(keys.Length);
            foreach (var each in keys)
            {
                if (each != null)
                {
                    notNullKeys.Add(each);
                }
            }

            var objects = new DirectoryObjectDto[keys.Length];
            if (notNullKeys.Count != 0)
            {
                // The third argument is false here, while the name resolver passes the scope's
                // tombstone flag in the same position.
                var resolved = objectKeyResolver.ResolveObjectKeys(
                    notNullKeys,
                    createObjParams,
                    false);

                for (int i = 0; i < keys.Length; ++i)
                {
                    var key = keys[i];
                    if (key != null
                        && resolved.TryGetValue(key, out var value)
                        && value != null
                        )
                    {
                        objects[i] = value;
                    }
                }
            }

            return objects;
        }
    }
}
