using DRAROLIO.ORG.Api.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Pomelo.EntityFrameworkCore.MySql.Metadata;

#nullable disable

namespace DRAROLIO.ORG.Api.Migrations.MySql
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261004150158_InitialMySql")]
    public partial class InitialMySql : Migration
    {
    }
}
