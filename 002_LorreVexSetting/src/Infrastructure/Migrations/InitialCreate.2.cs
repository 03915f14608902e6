using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LorreVex.Setting.Infrastructure.Migrations
{
    [DbContext(typeof(SettingContext))]
    [Migration("20230519055645_Initial-Create")]
    public partial class InitialCreate : Migration { }
}
