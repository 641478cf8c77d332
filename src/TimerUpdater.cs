using TheDefender2.Tiles;

namespace TheDefender2
{
    /// <summary>
    /// Interface für Klassen, die sich für Timer registrieren können.
    /// </summary>
    public interface Timeable
    {
        /// <summary>
        /// Wird vom Timer aufgerufen, um seinen 'Alarm' anzuzeigen.
        /// </summary>
        /// <param name="timer">Der Timer, der den 'Alarm' auslöst.</param>
        void OnTimerSignal(Timer timer);
    }

    /// <summary>
    /// Interface für Klassen, die Timer updaten können.
    /// </summary>
    public interface ITimerUpdater
    {
        /// <summary>
        /// Fügt einen Timer dem Updater hinzu. Er wird ab diesem Update periodisch geupdatet.
        /// </summary>
        /// <param name="timer">Der hinzugefügte Timer.</param>
        void Add(Timer timer);
        /// <summary>
        /// Entfernt einen Timer vom Updater. Er wird ab diesem Update nicht mehr geupdatet werden.
        /// </summary>
        /// <param name="timer">Der entfernte Timer.</param>
        void Remove(Timer timer);
    }
}
