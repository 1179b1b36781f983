// Stand-in for the licence server of the registration (013 ServicesContainer.RegistRemote): it issues no licence.
// Every request is answered as a refusal, {"success":false,"msg":...}, so the core's 20-minute window stays in force.
// Start: dotnet run --project stubs/LicenseServer -- --urls http://127.0.0.1:5100
var app = WebApplication.CreateBuilder(args).Build();
app.Map("/{**path}", () => Results.Json(new { success = false, msg = "no licence is issued here" }));
app.Run();
