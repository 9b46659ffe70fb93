/*
 * WPF application class with no startup logic of its own.
 */
using System.Windows;

namespace QuataTix.Launcher {
  public partial class App : Application {

    public App() {
    }
  }
}
