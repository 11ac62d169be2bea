// Stand-in application server: reads and writes each operation's body with DataContractSerializer
// and object[] as a known type, because Mono's own dispatch formatter ignores [ServiceKnownType]
// and cannot carry an object[] inside an object. Prints each call with its arguments.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace AppServer
{
    public class ObjectArrayFormatter : IOperationBehavior, IDispatchMessageFormatter
    {
        private readonly OperationDescription operation;

        public ObjectArrayFormatter(OperationDescription operation)
        {
            this.operation = operation;
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            dispatchOperation.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        private static DataContractSerializer Serializer(MessagePartDescription part)
        {
            return new DataContractSerializer(part.Type, part.Name, part.Namespace, new[] { typeof(object[]) });
        }

        private static string Show(object value)
        {
            var array = value as object[];
            return array != null ? "{ " + string.Join(", ", array.Select(Show)) + " }" : value == null ? "null" : value.ToString();
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            MessageBodyDescription body = operation.Messages[0].Body;
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement(body.WrapperName, body.WrapperNamespace);
            for (int i = 0; i < body.Parts.Count; i++)
            {
                parameters[i] = Serializer(body.Parts[i]).ReadObject(reader);
            }
            // Unlike WCF's own formatter, this prints each call as Name(args) once the body is
            // read. Out parameters are left out, arrays print as { a, b } and null prints as null,
            // so an array holding one empty string prints as {  }. The tests wait for these lines.
            Console.WriteLine(operation.Name + "(" + string.Join(", ", parameters.Select(Show)) + ")");
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            MessageDescription reply = operation.Messages[1];
            return Message.CreateMessage(messageVersion, reply.Action, new Body(writer =>
            {
                writer.WriteStartElement(reply.Body.WrapperName, reply.Body.WrapperNamespace);
                if (reply.Body.ReturnValue != null && reply.Body.ReturnValue.Type != typeof(void))
                {
                    Serializer(reply.Body.ReturnValue).WriteObject(writer, result);
                }
                for (int i = 0; i < reply.Body.Parts.Count; i++)
                {
                    Serializer(reply.Body.Parts[i]).WriteObject(writer, parameters[i]);
                }
                writer.WriteEndElement();
            }));
        }

        private class Body : BodyWriter
        {
            private readonly Action<XmlDictionaryWriter> write;

            public Body(Action<XmlDictionaryWriter> write) : base(true)
            {
                this.write = write;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                write(writer);
            }
        }
    }
}
