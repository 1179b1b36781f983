// A sample front-end script served by the UI source host stand-in.
(function () {
    var applicationElement = document.getElementById("app");
    function showGreeting(greetingText) {
        applicationElement.textContent = greetingText;
    }
    showGreeting("Hello from the UI source host");
})();
