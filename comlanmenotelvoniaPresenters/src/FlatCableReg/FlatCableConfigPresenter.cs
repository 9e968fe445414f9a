/*
 * Connects a flat-cable configuration view to its service. The constructor rejects null arguments,
 * copies the view's connection string into the service and subscribes to the view's EventProcess
 * event. Each event starts its own 4-second timer, which then reports a failed result back to the
 * view that raised the event.
 */
using System;
using com.lanmeno.telvonia.Services.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.FlatCable;
using System.Timers;

namespace com.lanmeno.telvonia.Presenters.FlatCableReg
{
    public class FlatCableConfigPresenter
    {
        private readonly IFlatCableConfigService _service;
        public FlatCableConfigPresenter(IFlatCableConfigView view, IFlatCableConfigService service)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }
            _service        = service ?? throw new ArgumentNullException(nameof(service));
            _service.ConnectionString = view.ConnectionString;
            view.EventProcess += View_EventProcess;

        }

        private void View_EventProcess(object sender, EventArgs e)
        {
            var view = sender as IFlatCableConfigView;
            var userId = view.RegUserId;
            var timer = new Timer() { Interval = 4000};
            timer.Elapsed += (object s, ElapsedEventArgs ee) =>
            {
                // AutoReset is left at its default, so without this Stop the failure would be
                // reported again every 4 seconds.
                timer.Stop();
                view.SetProcessResult(false, "Problem with so so so!");
                return;
            };
            timer.Start();
        }
    }
}
