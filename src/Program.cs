/*
 * Builds the web host. It registers the database, the services, JWT authentication and one
 * authorization policy per permission, then adds the middleware in order. Finally it migrates and
 * seeds the database before serving requests.
 */
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.Middleware;
using DRAROLIO.ORG.Api.Security;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddHttpContextAccessor();
// Settings are read inside the lambdas, when a service is made, so a test host's own settings
// take effect.
builder.Services.AddDbContext<AppDbContext>(options => options.UseMySql(
    builder.Configuration.GetConnectionString("DefaultConnection"), AppDbContext.ServerVersion));
builder.Services.AddScoped<IAuditService, AuditService>();
builder.Services.AddScoped<IBeneficiaryWorkflowService, BeneficiaryWorkflowService>();
// A singleton is enough because TokenService holds only the configuration.
builder.Services.AddSingleton<ITokenService, TokenService>();
// Typed HTTP clients whose base address falls back to the public endpoint when the setting is
// absent; a test host can point it elsewhere.
builder.Services.AddHttpClient<IPaymentService, RazorpayPaymentService>(client =>
    client.BaseAddress = new Uri(builder.Configuration["Razorpay:BaseUrl"] ?? "https://api.razorpay.com/"));
builder.Services.Configure<MetaGraphOptions>(builder.Configuration.GetSection("MetaGraph"));
builder.Services.AddHttpClient<IMetaGraphService, MetaGraphClient>(client =>
    client.BaseAddress = new Uri(builder.Configuration["MetaGraph:BaseUrl"] ?? "https://graph.facebook.com/"));

// Issuer and audience are not checked, so any token that was signed with the Jwt:Key key and has
// not expired is accepted; TokenService sets neither value.
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = TokenService.SigningKey(builder.Configuration)
    });
// One policy per permission code, named as PermissionPolicies.For gives it.
builder.Services.AddAuthorization(options =>
{
    foreach (var permission in PermissionCatalog.Permissions)
    {
        options.AddPolicy(PermissionPolicies.For(permission.Key),
            policy => policy.AddRequirements(new PermissionRequirement(permission.Key)));
    }
});
builder.Services.AddScoped<IAuthorizationHandler, PermissionAuthorizationHandler>();

var app = builder.Build();

// Placed first in the pipeline, so exceptions thrown by authentication, authorization or
// controllers all pass through it.
app.UseMiddleware<ExceptionLoggingMiddleware>();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

// Seeding runs before app.Run, so the first request already finds migrated tables and a
// SuperAdmin; the scope supplies the scoped context.
using (var scope = app.Services.CreateScope())
{
    await DbInitializer.InitializeAsync(scope.ServiceProvider.GetRequiredService<AppDbContext>(), app.Configuration);
}

app.Run();
