global using Torlador.Melbetro.WebApi.Core;
