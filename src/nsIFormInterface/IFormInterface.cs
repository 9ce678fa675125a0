/*
 * Contract for forms: take parameters and an object, record the calling parent form, report a
 * title, show modally or modelessly, and dispose.
 */
using System;

namespace nsIFormInterface
{
    /// <summary>
    /// 폼간에 인터페이스를 구현한다.
    /// </summary>
    public interface IFormInterface
    {
        void cmSetParameters(nsEpParams.Params prms, object obj);
        void cmSetCalledParentForm(IFormInterface ctrl);
        String cmGetTitle();
        void cmShowDialog();
        void cmShow();
        void cmDispose();
    }// interface IFormInterface
}
