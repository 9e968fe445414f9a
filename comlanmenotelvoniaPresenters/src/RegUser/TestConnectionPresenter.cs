/*
 * Runs a connection test for a view on request. The constructor rejects null arguments, copies the
 * view's connection string into the service and subscribes to the test event. The handler reports
 * success through the parameterless SetTestConnectionResult. Failure passes false with the
 * service's error text.
 */
using com.lanmeno.telvonia.Services.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.RegUser;
using System;

namespace com.lanmeno.telvonia.Presenters.RegUser
{
    public sealed class TestConnectionPresenter
    {
        private readonly IService _service;

        public TestConnectionPresenter(ITestConnectionView view, IService service)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            _service = service ?? throw new ArgumentNullException("service");
            _service.ConnectionString = view.ConnectionString;

            view.EventTestConnection += View_EventTestConnection;
        }

        private void View_EventTestConnection(object sender, EventArgs e)
        {
            // The view is not stored, so this relies on the event being raised with the view
            // itself as the sender.
            var view = sender as ITestConnectionView;
          
            if (_service.TestConnect(out var msgError))
            {
                view.SetTestConnectionResult();
                return;
            }

            view.SetTestConnectionResult(false, msgError);
        }
    }
}
