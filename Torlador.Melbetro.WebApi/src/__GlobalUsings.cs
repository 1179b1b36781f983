global using Torlador.Melbetro.WebApi.Configs;
