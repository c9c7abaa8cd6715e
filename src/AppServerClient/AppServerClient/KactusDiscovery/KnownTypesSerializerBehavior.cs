/*
 * Swaps each operation's serializer behavior on an endpoint for one whose serializers take their
 * known types from the operation description. Aplicar runs before the factory creates its channel
 * and before the host opens.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono no entrega los ServiceKnownType de una operación a su serializador:
    // cada operación recibe aquí los suyos (ambos extremos lo usan).
    public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription g_operation;

        public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation)
        {
            g_operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is ignored in favor of the operation's own list.
            return new DataContractSerializer(type, name, ns, g_operation.KnownTypes);
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // The default behavior is removed so serializers come only from this one.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
        }
    }
}
