/*
 * Business-layer class that builds its own AppLogDAL when constructed.
 */
namespace Provider.BLL
{
    public class AppLogBLL : BaseBLL
    {
        private AppLogDAL appLogDAL;

        public AppLogBLL()
        {
            appLogDAL = new AppLogDAL();
        }
    }
}
