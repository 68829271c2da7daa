/*
 * View contract for showing calculation fluid information: it receives the info object, then
 * redraws on request.
 */
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;

namespace Garnetra.SmartClient.Business.Navigation
{
    public interface ICalculationFluidInfoView
    {
        void UpdateView();

        void SetCalculationFluidInfo(CalculationFluidInfo calculationFluidInfo);
    }
}
