// The stages table needs no script of its own: its links (alltasks:, complete:, uncomplete:, setallstages:, setallbooks:)
// go to the window as navigations.
