/*
 * Connects a login view to a registration-user service. The constructor rejects null arguments,
 * copies the view's connection string into the service and subscribes to the login event. Each
 * login passes the site, user name and password to TryLogin. The result, message and brand id are
 * then handed back to the view.
 */
using com.lanmeno.telvonia.Services.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.RegUser;
using System;

namespace com.lanmeno.telvonia.Presenters.RegUser
{
    public class RegUserLoginPresenter
    {
        private readonly IRegUserService _service;

        public RegUserLoginPresenter(ILoginView view, IRegUserService service)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            _service = service ?? throw new ArgumentNullException("service");

            view.EventLogin += (ss, ee) => Login(view);
            _service.ConnectionString = view.ConnectionString;
        }
        
        private void Login(ILoginView view)
        {
            var result = _service.TryLogin(view.RegSite, view.UserName, view.Password, out var brandId, out var extraMsg);
            view.SetLoginResult(result, extraMsg, brandId);
        }
    }
}
