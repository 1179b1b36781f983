global using Torlador.Melbetro.Debug;
global using Torlador.Melbetro.WebApi.Core;
