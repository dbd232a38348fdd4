/*
 * Starts and returns a Process, given an Action passed as onProcessExited.
 */
using System;
using System.Diagnostics;
namespace Enterprise.Common.Services.ServiceProcessManagement
{
    public interface IServiceProcessStarter
    {
        Process Start(Action onProcessExited);
    }
}
