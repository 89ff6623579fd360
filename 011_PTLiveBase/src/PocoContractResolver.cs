/*
 * Builds AMQP serialization contracts by reflection, so types need no AmqpContract or AmqpMember
 * attributes. The static constructor creates one shared AmqpSerializer whose resolver accepts only
 * types whose full name starts with "Paratext.PTLive". Resolve first resolves the base type
 * recursively, then appends the type's own public instance properties in order after the base
 * members. It also lists the direct subclasses found in the same assembly as the types the
 * contract provides.
 */
using Amqp.Serialization;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PTLiveBase
{
    /// <summary>
    /// Contract resolver to be used with AMQP.
    /// </summary>
    public class PocoContractResolver : IContractResolver
    {
        /// <summary>
        /// Assigned once by the static constructor, before first use of the class, and shared by
        /// all callers.
        /// </summary>
        public static AmqpSerializer serializer;

        static PocoContractResolver()
        {
            var resolver = new PocoContractResolver() {
                PrefixList = new[] { "Paratext.PTLive" }
            };

            serializer = new AmqpSerializer(resolver);
        }

        /// <summary>
        /// Gets or sets the list of strings where if any of them 
        /// occur at the start of the type name (ordinal comparison), 
        /// it is serialized. By default it is null, which means to 
        /// include all the types without restriction.
        /// </summary>
        public IList<string> PrefixList { get; set; }

        AmqpContract IContractResolver.Resolve(Type type)
        {
            // A null PrefixList accepts every type. Otherwise a type whose FullName matches no
            // prefix (ordinal comparison) gets a null contract; for example, with the serializer's
            // list, "PTLiveBase.KVP" does not match "Paratext.PTLive".
            if (this.PrefixList != null)
            {
                bool found = false;
                for (int i = 0; i < this.PrefixList.Count; i++)
                {
                    if (type.FullName.StartsWith(this.PrefixList[i], StringComparison.Ordinal))
                    {
                        found = true;
                        break;
                    }
                }
                
                if (!found)
                {
                    return null;
                }
            }

            AmqpContract baseContract = null;
            // The base type is passed through the same prefix filter, so baseContract stays null
            // when the base is object or does not match.
            if (type.BaseType != typeof(object))
            {
                baseContract = ((IContractResolver)this).Resolve(type.BaseType);
            }

            int order = 0;
            List<AmqpMember> members = new List<AmqpMember>();
            if (baseContract != null)
            {
                for (int i = 0; i < baseContract.Members.Length; i++)
                {
                    members.Add(baseContract.Members[i]);
                    order = Math.Max(order, baseContract.Members[i].Attribute.Order);
                }
            }

            // Own members are numbered after the highest base order. With base orders 1 and 2, the
            // first own property gets 3; with no base contract, numbering starts at 1.
            order++;

            MemberInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (MemberInfo info in properties)
            {
                // Inherited properties are skipped because the base contract already contributed
                // them.
                if (info.DeclaringType != type)
                {
                    continue;
                }

                PropertyInfo property = info as PropertyInfo;
                if (property != null)
                {
                    members.Add(new AmqpMember()
                    {
                        Attribute = new AmqpMemberAttribute()
                        {
                            Name = info.Name,
                            Order = order++
                        },
                        Info = info
                    });
                }
            }

            List<Type> provides = new List<Type>();
            // Only types whose direct BaseType is this type, in the same assembly, are listed.
            // Grandchildren are not listed here.
            var types = type.Assembly.GetTypes();
            foreach (var t in types)
            {
                if (t.BaseType == type)
                {
                    provides.Add(t);
                }
            }

            return new AmqpContract(type)
            {
                Attribute = new AmqpContractAttribute()
                {
                    Name = type.FullName,
                    Encoding = EncodingType.List
                },
                Members = members.ToArray(),
                Provides = provides.ToArray(),
                BaseContract = baseContract
            };
        }
    }
}
