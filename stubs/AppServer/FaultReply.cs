// Stand-in application server: sends an exception thrown by an operation as a SOAP fault that the
// .NET client can read. Mono's own fault reply has no RelatesTo header, and it cannot write the
// empty fault code of a FaultException(string).
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace AppServer
{
    public class FaultReply : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
