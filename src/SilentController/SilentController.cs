/*
 * Runs data extraction without a user interface by calling RunDataExtraction on the application
 * object with a null argument.
 */
using SyviTec.Model;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.WinRegistry;

namespace SyviTec.SilentController
{
    class SilentController
    {
        private readonly MGsiApplication _gsiApplication;

        public SilentController(MGsiApplication gsiApplication)
        {
            _gsiApplication = gsiApplication;
        }

        public void StartDataExtraction()
        {
            _gsiApplication.RunDataExtraction(null);
        }
    }
}
