/*
 * Redirects the Index action to the app-relative ~/swagger path.
 */
using Microsoft.AspNetCore.Mvc;

namespace LorreVex.Report.API.Controllers
{
    /// <summary>
    /// ホームコントローラ
    /// </summary>
    public class HomeController : Controller
    {
        public IActionResult Index()
        {
            return new RedirectResult(url: "~/swagger");
        }
    }
}
